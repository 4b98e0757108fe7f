/*
 * Turns this object's collider into a trigger and keeps a running list of the colliders inside it,
 * adding each on enter and removing it on exit, so callers can ask whether anything overlaps. The
 * renderer is green while the list is non-empty and red otherwise.
 */
using System.Collections.Generic;
using UnityEngine;

public class Detection_Trigger : MonoBehaviour
{
    private Collider _collider;
    private MeshRenderer _renderer;

    public List<Collider> collider_list = new List<Collider>();
    public List<Collider> ignore_list = new List<Collider>();

    void Start()
    {
        _collider = GetComponent<Collider>();
        _renderer = GetComponent<MeshRenderer>();

        _collider.isTrigger = true;

        foreach (Collider col in ignore_list)
        {
            Physics.IgnoreCollision(_collider, col);
        }
    }

    void Update()
    {
        if (Get_Number_Of_Colliders_In_Range() > 0)
        {
            _renderer.material.color = Color.green;
        }
        else
        {
            _renderer.material.color = Color.red;
        }
    }

    void OnTriggerEnter(Collider col)
    {
        collider_list.Add(col);
    }

    void OnTriggerExit(Collider col)
    {
        // List.Remove drops only the first match, so a collider added twice stays counted until it
        // has exited twice.
        collider_list.Remove(col);
    }

    public int Get_Number_Of_Colliders_In_Range()
    {
        return collider_list.Count;
    }
    public bool Is_Colliding()
    {
        return collider_list.Count > 0;
    }
}
