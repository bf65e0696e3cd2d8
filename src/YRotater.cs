/*
 * Spins the object about Y at rot_velocity degrees per second. It starts from its world Euler
 * angles but writes local rotation.
 */
using UnityEngine;
public class YRotater : MonoBehaviour {
    public float x_rot = 0.0f;
    public float y_rot = 0.0f;
    public float z_rot = 0.0f;
    public float rot_velocity = 720.0f;
    void Start() {
        x_rot = this.transform.eulerAngles.x;
        y_rot = this.transform.eulerAngles.y;
        z_rot = this.transform.eulerAngles.z;
    }
    void Update() {
        transform.localRotation = Quaternion.Euler(x_rot, y_rot, z_rot);
        y_rot = y_rot + (rot_velocity * Time.deltaTime);
    }
}
