/*
 * Plays jump, land and footstep sounds. Set_Walking supplies the speed and grounded state, and
 * Update turns that speed into a footstep rhythm.
 */
using UnityEngine;

public class Player_Audio : MonoBehaviour 
{
    public AudioSource _audio;
    public AudioSource _walk_loop_audio;
    public AudioClip jump_clip;
    public AudioClip land_clip;
    public AudioClip[] footsteps;
    public float reference_speed = 10f;
    public float footstep_interval = 1f;

    float current_interval = 0;
    float current_time_passed = 0;
    float movement_speed = 0;
    int old_footstep_index = 0;

    bool is_walking = false;

	// Use this for initialization
	void Start () 
    {
        current_interval = footstep_interval;
	}
	
	// Update is called once per frame
	void Update () 
    {
        float speed_ratio = movement_speed / reference_speed;

        // Moves the ratio halfway to 1 so the rhythm changes gently: speed 0 gives 0.5 and twice
        // the interval, while speed 20 against a reference of 10 gives 1.5 and two thirds of it.
        speed_ratio = Mathf.Lerp(speed_ratio, 1, 0.5f);

        current_interval = footstep_interval * (1f / speed_ratio);

        current_time_passed += Time.deltaTime;

        bool playsound = false;

        // Uses up whole intervals, but at most one step sounds per frame; the timer keeps running
        // while the player stands still.
        while(current_time_passed > current_interval)
        {
            current_time_passed -= current_interval;
            playsound = true;
        }

        if (playsound && is_walking) On_Step();
	}

    public void On_Jump()
    {
        _audio.PlayOneShot(jump_clip);
    }

    public void On_Land()
    {
        _audio.PlayOneShot(land_clip, 0.5f);
    }

    void On_Step()
    {
        int random = Random.Range(0, footsteps.Length);
        // Avoids repeating the last clip: with three clips, a last index of 2 and a roll of 2, it
        // becomes 3 and wraps to 0.
        if (random == old_footstep_index) random++;
        random %= footsteps.Length;
        old_footstep_index = random;

        _audio.PlayOneShot(footsteps[old_footstep_index], 0.2f);
    }

    public void Set_Walking(bool is_grounded, Vector3 movement_vector)
    {
        movement_speed = movement_vector.magnitude;
        is_walking = is_grounded && movement_speed > 1f;
    }
}
