/*
 * Hover-car test that repels the body from surfaces using four Sensor probes of a shared length.
 * Each physics step, every probe that hits pushes at its own position, harder the closer the
 * surface. Each hit also adds a quarter to a ground share that scales drag, angular drag, drive
 * force and steering, so with no probe touching, the car cannot be driven. Space queues a roll
 * torque for the next physics step.
 */
using System.Collections.Generic;
using UnityEngine;

public class Sensor_Test_Car : MonoBehaviour
{
    public Sensor _sensor_front_left;
    public Sensor _sensor_front_right;
    public Sensor _sensor_back_left;
    public Sensor _sensor_back_right;
    private Rigidbody rig;

    public float _length = 1f;
    public float repel_strength = 10f;
    public float move_speed = 10f;
    public float turn_speed = 200f;

    private List<Sensor> all_sensors = new List<Sensor>();

    public float drag = 10f;
    public float ang_drag = 10f;
    public Vector3 center_of_mass = Vector3.zero;

    // Set in Update, where every key press is seen, and used by the next physics step.
    private bool flip_requested;

    // Use this for initialization
    void Start()
    {
        all_sensors.Add(_sensor_back_left);
        all_sensors.Add(_sensor_back_right);
        all_sensors.Add(_sensor_front_left);
        all_sensors.Add(_sensor_front_right);

        foreach (Sensor sensor in all_sensors)
        {
            sensor.Set_Length(_length);
        }

        rig = GetComponent<Rigidbody>();
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Space)) flip_requested = true;
    }

    void FixedUpdate()
    {
        rig.centerOfMass = center_of_mass;

        float amount = 0f;

        foreach (Sensor sensor in all_sensors)
        {
            sensor.Check();
            if (sensor.Has_Detected_Hit())
            {
                amount += 1f / 4;

                Vector3 v = Vector3.zero;
                // Surfaces within 60 degrees of level push with Vectorf.Extract_Dot_Vector of the
                // normal against world up; steeper surfaces push along the normal itself.
                if (Vector3.Angle(sensor.Get_Normal(), Vector3.up) < 60)
                {
                    v = Vectorf.Extract_Dot_Vector(sensor.Get_Normal(), Vector3.up);
                }
                else v = sensor.Get_Normal();

                // InverseLerp(_length, 0, d) is 0 at full probe length and 1 at contact. For
                // example, length 1 and distance 0.25 give 0.75 of the impulse.
                rig.AddForceAtPosition(v * Time.fixedDeltaTime * repel_strength * Mathf.InverseLerp(_length, 0, sensor.Get_Distance()), sensor.transform.position, ForceMode.Impulse);
                Debug.DrawRay(sensor.transform.position, sensor.transform.forward * Mathf.InverseLerp(_length, 0, sensor.Get_Distance()), Color.cyan, Time.fixedDeltaTime * 1.01f);
                Debug.DrawRay(sensor.transform.position + sensor.transform.right * 0.1f, sensor.transform.forward, Color.red, Time.fixedDeltaTime * 1.01f);
            }
        }

        rig.drag = amount  * drag;
        // Small floors of 0.05 drag and 1 angular drag remain even when no probe touches.
        rig.drag += .05f;
        rig.angularDrag = amount * ang_drag;
        rig.angularDrag++;
        

        rig.AddForce(transform.forward * Input.GetAxis("Vertical") * move_speed * amount, ForceMode.Acceleration);
        rig.AddTorque(transform.up * Input.GetAxis("Horizontal") * turn_speed * amount * Time.deltaTime, ForceMode.VelocityChange);

        if (flip_requested)
        {
            flip_requested = false;
            rig.AddTorque(transform.forward * 100, ForceMode.VelocityChange);
        }
    }
}
