/*
 * Test harness that moves this object in its XY plane from the Horizontal and Vertical axes. It
 * shows what the assigned Sensor reports: yellow plus debug rays when it has a hit, green
 * otherwise, and the distance as text.
 */
using UnityEngine;

public class Sensor_Test : MonoBehaviour
{
    public Sensor _sensor;
    public TextMesh _text;

    public float speed = 5f;


    void Start()
    {
    }

    void Update()
    {
    }

    void FixedUpdate()
    {
        transform.position += new Vector3(Input.GetAxis("Horizontal"), Input.GetAxis("Vertical"), 0) * speed * Time.deltaTime;

        if (_sensor.Has_Detected_Hit())
        {
            MeshRenderer _renderer = GetComponent<MeshRenderer>();
            _renderer.material.color = Color.yellow;

            Debug.DrawRay(_sensor.Get_Position(), _sensor.Get_Normal(), Color.red, Time.fixedDeltaTime * 1.01f);
            Debug.DrawRay(_sensor.transform.position, _sensor.transform.forward * _sensor.Get_Distance(), Color.cyan, Time.fixedDeltaTime * 1.01f);
        }
        else
        {
            MeshRenderer _renderer = GetComponent<MeshRenderer>();
            _renderer.material.color = Color.green;
        }
        // Truncates to two decimals: 1.2389 becomes 123, then 1.23.
        _text.text = ((int)(_sensor.Get_Distance() * 100f) / 100f).ToString();
    }

}
