/*
 * Sets up a character in the DynamicScene on the same GameObject, then steps it through a fixed
 * series of idle animations over the first minute. If the scene has no character yet, Start
 * creates one, scales it threefold, places it at (512, 384), sets idle 1 and turns idle updating
 * off. Update then adds up elapsed seconds and, in each ten-second window up to sixty seconds,
 * sets idles 5 to 10 in turn.
 */
using UnityEngine;

public class test_scene : MonoBehaviour
{
    /// <summary>
    /// Seconds summed from Time.deltaTime; checked against each window's bounds.
    /// </summary>
    private float timePlay;
    /// <summary>
    /// One flag per window, so SetIdle runs once on entering that window rather than every frame.
    /// </summary>
    private bool IsFirst;
    private bool IsSecond;
    private bool IsThird;
    private bool IsFourth;
    private bool IsFives;
    private bool IsSix;
    private DynamicScene scene;
	void Start () 
    {
        scene = gameObject.GetComponent<DynamicScene>();
        if (scene != null)
        {
            if (scene.Character == null)
            {
                scene.Character = Character2D.Create(gameObject, "Robine");
                scene.Character.Scale = new Vector3(3.0f, 3.0f, 1.0f);
                scene.Character.Position = new Vector3(512, 384, 0.0f);
                scene.Character.SetIdle(1);
                scene.Character.UpdateIdles = false;
            }
        }
	}
	
	void Update () 
    {
        timePlay += Time.deltaTime;
        // The first frame with a positive deltaTime falls in this window, so idle 5 replaces
        // Start's idle 1 right away.
        if (timePlay > 0 && timePlay <= 10)
        {
            if (IsFirst == false)
            {
                scene.Character.SetIdle(5);
                IsFirst = true;
            }
        }
        if (timePlay > 10.0f && timePlay <= 20)
        {
            if (IsSecond == false)
            {
                scene.Character.SetIdle(6);
                IsSecond = true;
            }
        }

        if (timePlay > 20.0f && timePlay <= 30)
        {
            if (IsThird == false)
            {
                scene.Character.SetIdle(7);
                IsThird = true;
            }
        }

        if (timePlay > 30.0f && timePlay <= 40)
        {
            if (IsFourth == false)
            {
                scene.Character.SetIdle(8);
                IsFourth = true;
            }
        }


        if (timePlay > 40.0f && timePlay <= 50)
        {
            if (IsFives == false)
            {
                scene.Character.SetIdle(9);
                IsFives = true;
            }
        }

        if (timePlay > 50.0f && timePlay <= 60)
        {
            if (IsSix == false)
            {
                scene.Character.SetIdle(10);
                IsSix = true;
            }
        }
	}
}
