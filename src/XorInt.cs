/*
 * Stores an int only as value XOR a random key and XORs again to read it back: 5 with key 3 is
 * kept as 6, and 6^3 gives 5.
 */
using System;

/// <summary>
/// An int kept in memory XOR-masked with a per-value random key.
/// </summary>
[Serializable]
public struct XorInt
{
    private static readonly Random s_random = new Random();

    private int m_key;
    private int m_masked;

    public XorInt(int value)
    {
        // System.Random is not thread-safe, hence the lock on the shared instance.
        lock (s_random)
        {
            m_key = s_random.Next(int.MinValue, int.MaxValue);
        }
        m_masked = value ^ m_key;
    }

    public int value
    {
        get { return m_masked ^ m_key; }
    }

    public static implicit operator XorInt(int value)
    {
        return new XorInt(value);
    }

    public static explicit operator int(XorInt xorInt)
    {
        return xorInt.value;
    }

    public override string ToString()
    {
        return value.ToString();
    }
}
