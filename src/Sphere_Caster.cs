/*
 * Holds a rigidbody character above the ground over steps. Change_Collider_Options runs each
 * Update, also in the editor, and raises the bottom of a box, sphere or capsule collider by a
 * step_height share of collider_height. Set_Velocity assigns a velocity and then runs Sphere_Cast.
 * That cast finds the ground below, keeps a short history of normals and judges grounded against
 * slope_limit. It then adds vertical velocity that moves the body toward a hover distance. The
 * getters return the last cast's results.
 */
using UnityEngine;

[ExecuteInEditMode]
public class Sphere_Caster : MonoBehaviour
{
    private BoxCollider        _box_collider;
    private SphereCollider     _sphere_collider;
    private CapsuleCollider    _capsule_collider;
    private Collider           _collider;
    private Rigidbody          _rigidbody;
    private Transform          _transform;

    public  LayerMask          layer_mask;

    [Range(0, 1)]
    public  float              step_height   = .25f;
    public  float              collider_height = 2f;
    public  Vector3            collider_offset = Vector3.zero;

    [Range(0, 90)]
    public  float              slope_limit          = 45f;
    private bool               is_grounded          = false;
    private bool               has_ground_contact   = false;

    private Vector3            ground_normal        = Vector3.zero;
    private Collider           hit_collider;
    private Vector3            hit_point = Vector3.zero;

    public bool check_negative_steps;
    public bool use_real_collision_points;
    public bool get_real_ground_normal;
    public bool use_single_raycast;
    public float               cast_radius          = .45f;
    public float               repel_strength       = 10f;

    public Vector3[]           normals;
    public Vector3[]           points;
    public int                 normals_length       = 4;
    public int                 points_length        = 4;

    void Start()
    {
        Setup();

        // The arrays are allocated only here, so normals_length and points_length must not grow
        // after Start, or the shifting loops index past the arrays.
        normals = new Vector3[normals_length];
        points = new Vector3[points_length];
    }

    void Reset()
    {
        Setup();
    }

    void Setup()
    {
        _collider = GetComponent<Collider>();
        _rigidbody = GetComponent<Rigidbody>();
        _transform = GetComponent<Transform>();

        _box_collider     = GetComponent<BoxCollider>();
        _sphere_collider  = GetComponent<SphereCollider>();
        _capsule_collider = GetComponent<CapsuleCollider>();
    }

    void Update()
    {
        Change_Collider_Options();
    }

    void Change_Collider_Options()
    {
        if (_box_collider)
        {
            Vector3 new_size = _box_collider.size;
            new_size.y = collider_height;
            _box_collider.size = new_size;
            _box_collider.center = collider_offset;

            new_size = _box_collider.size;
            // With height 2 and step_height 0.25, the box becomes 1.5 tall and its center rises
            // 0.25, so its bottom sits 0.5 above the bottom of the full-height box.
            new_size.y = collider_height * (1 - step_height);
            _box_collider.size = new_size;
            _box_collider.center += new Vector3(0f, step_height * collider_height / 2f, 0f);
        }

        if (_sphere_collider)
        { 
            _sphere_collider.radius = collider_height / 2f;
            _sphere_collider.center = collider_offset;

            // The center rises by step_height of the full radius before the radius shrinks. Radius
            // 1 with 0.25 gives center +0.25 and radius 0.75, so the top stays put.
            _sphere_collider.center += new Vector3(0f, step_height * _sphere_collider.radius, 0f);
            _sphere_collider.radius *= (1f - step_height);
        }

        if (_capsule_collider)
        {
            _capsule_collider.height = collider_height;
            _capsule_collider.center = collider_offset;

            _capsule_collider.center += new Vector3(0f, step_height * _capsule_collider.height / 2f, 0f);
            _capsule_collider.height *= (1f - step_height);

            if (_capsule_collider.height < _capsule_collider.radius * 2f)
            {
                _capsule_collider.radius = _capsule_collider.height / 2f;
            }
        }
    }



    Vector3 Get_Collider_Center()
    {
        return _collider.bounds.center;
    }

    void Sphere_Cast()
    {
        Ray ray = new Ray(Get_Collider_Center(), -_transform.up);

        // With height 2 and step_height 0.25: 0.5 + 0.75 = 1.25, minus cast_radius 0.45 is 0.8,
        // plus 0.5 gives 1.3. The sphere's lowest point then reaches 1.75 below the center, one
        // step below the full body's bottom at 1.25.
        float ray_length = collider_height * step_height + collider_height * (1f - step_height) * 0.5f;
        ray_length -= cast_radius;
        ray_length += collider_height * step_height;

        RaycastHit _hit;
        if (use_single_raycast)
        {
            if (!Physics.Raycast(ray.origin, -_transform.up, out _hit, ray_length + cast_radius, layer_mask, QueryTriggerInteraction.Ignore))
            {
                On_No_Ground_Contact();
                return;
            }
        }
        else
        {
            if (!Physics.SphereCast(ray.origin, cast_radius, ray.direction, out _hit, ray_length, layer_mask, QueryTriggerInteraction.Ignore))
            {
                On_No_Ground_Contact();
                return;
            }
        }

        float interpedRaycastDistance = _hit.distance;
        // Measures from the real hit point along up, minus cast_radius, to stay on the same scale
        // as _hit.distance.
        if (use_real_collision_points)
        {
            interpedRaycastDistance = Vectorf.Extract_Dot_Vector(Get_Collider_Center() - _hit.point, _transform.up).magnitude - cast_radius;
        }

        ground_normal = _hit.normal;
        hit_collider = _hit.collider;
        hit_point = _hit.point;

        if (get_real_ground_normal)
        {
            // Re-casts a 0.202 ray at only the hit collider from 0.2 above the hit point, so the
            // normal comes from the face straight below. A miss falls back to straight up.
            if (hit_collider.Raycast(new Ray(hit_point + transform.up * 0.2f, -_transform.up), out _hit, 0.202f))
            {
                ground_normal = _hit.normal;
            }
            else
            {
                ground_normal = _transform.up;
            }
        }

        Add_Normal(ground_normal, hit_point);
        ground_normal = Get_Average_Normal();
        Visualize_Normals();

        has_ground_contact = true;
        is_grounded = (Vector3.Angle(ground_normal, _transform.up) < slope_limit);

        float repel_amount = 0f;
        // With height 2, step 0.25 and radius 0.45: min_stairs 0.3, max_stairs 0.8, total_range
        // 1.3. The hover target is max_stairs, and ground closer than that pushes up, at full
        // strength at 0.3 and below.
        float min_stairs = (collider_height - collider_height * step_height) / 2f - cast_radius;
        float max_stairs = min_stairs + collider_height * step_height;
        float total_range =  max_stairs + collider_height * step_height;
        float step_size = 0f;

        if (interpedRaycastDistance < max_stairs)
        {
            repel_amount = Mathf.InverseLerp(max_stairs, min_stairs, interpedRaycastDistance);
            step_size = (max_stairs - interpedRaycastDistance);
        }
        else if (interpedRaycastDistance > max_stairs && check_negative_steps)
        {
            repel_amount = -Mathf.InverseLerp(max_stairs, total_range, interpedRaycastDistance);
            step_size = (max_stairs - interpedRaycastDistance);
        }

        // If this step's spring push would overshoot the remaining gap, the added velocity is
        // sized to close exactly step_size in one fixed step instead.
        if (Mathf.Abs(repel_amount * repel_strength * Time.fixedDeltaTime) > Mathf.Abs(step_size))
        {
            _rigidbody.velocity += _transform.up * step_size / Time.fixedDeltaTime;
        }
        else
        {
            _rigidbody.velocity += _transform.up * repel_amount * repel_strength;
        }
    }

    void On_No_Ground_Contact()
    {
        is_grounded = false;
        has_ground_contact = false;
        ground_normal = Vector3.zero;
        hit_collider = null;
        hit_point = Vector3.zero;
        Clear_Normals();
    }

    void Add_Normal(Vector3 _normal, Vector3 _point)
    {
        for (int i = normals_length - 1; i > 0; i--)
        {
            normals[i] = normals[i - 1];
        }
        for (int i = points_length - 1; i > 0; i--)
        {
            points[i] = points[i - 1];
        }

        normals[0] = _normal;
        points[0] = _point;
    }

    void Clear_Normals()
    {
        for (int i = 0; i < normals_length; i++)
        {
            normals[i] = Vector3.zero;
        }
    }

    Vector3 Get_Average_Normal()
    {
        Vector3 average = Vector3.zero;
        int number_of_colliders = 0;
        for (int i = 0; i < normals_length; i++)
        {
            if (normals[i] == Vector3.zero) continue;
            
            number_of_colliders++;
            average += normals[i];
        }

        // A single normal is returned as stored. Two or more are summed and normalized, so up plus
        // a level-facing wall normal gives a 45-degree tilt.
        if (number_of_colliders == 0) return Vector3.zero;
        else if (number_of_colliders == 1) return average;

        return average.normalized;
    }

    void Visualize_Normals()
    {

    }

    public void Set_Velocity(Vector3 v)
    {
        // The cast runs after the assignment, so its vertical correction adds onto the new
        // velocity instead of being overwritten by it.
        _rigidbody.velocity = v;
        Sphere_Cast();
    }

    public bool Is_Grounded() { return is_grounded; }
    public bool Has_Ground_Contact() { return has_ground_contact; }
    public void Set_Check_For_Negative_Steps(bool b) { check_negative_steps = b; }
    public Vector3 Get_Ground_Normal() { return ground_normal; }
    public Vector3 Get_Ground_Point() { return hit_point; }
    public Collider Get_Ground_Collider() { return hit_collider; }
}
