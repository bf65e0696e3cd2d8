// Stand-in for the Unity engine: the attributes the code puts on its classes and fields.
using System;

namespace UnityEngine
{
	public sealed class SerializeField : Attribute { }
	public sealed class HideInInspector : Attribute { }
	[AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
	[AttributeUsage(AttributeTargets.Class)]
	public sealed class AddComponentMenu : Attribute
	{
		public AddComponentMenu(string menuName) { }
	}
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		internal readonly Type[] m_types;
		public RequireComponent(Type requiredComponent) { m_types = new[] { requiredComponent }; }
		/// <summary>
		/// Unity also has a constructor taking three types, which this stub lacks.
		/// </summary>
		public RequireComponent(Type requiredComponent, Type requiredComponent2) { m_types = new[] { requiredComponent, requiredComponent2 }; }
	}
}
