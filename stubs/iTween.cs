/*
 * A small replacement for the iTween library (not iTween itself), with the one call src makes:
 * ShakePosition moves the object (its localPosition when "islocal" is true) to a random offset within
 * ±"x", ±"y" around where it started, every frame for "time" seconds, then puts it back exactly.
 */
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
    private Vector3 _start;
    private float _x, _y, _timeLeft;
    private bool _local;

    public static void ShakePosition(GameObject p_target, Hashtable p_args)
    {
        iTween l_shake = p_target.AddComponent<iTween>();
        l_shake._x = System.Convert.ToSingle(p_args["x"]);
        l_shake._y = System.Convert.ToSingle(p_args["y"]);
        l_shake._timeLeft = System.Convert.ToSingle(p_args["time"]);
        l_shake._local = p_args["islocal"] is true;
        l_shake._start = l_shake._local ? p_target.transform.localPosition : p_target.transform.position;
    }

    private void Update()
    {
        _timeLeft -= Time.deltaTime;
        Vector3 l_position = _timeLeft > 0f ? _start + new Vector3(Random.Range(-_x, _x), Random.Range(-_y, _y), 0f) : _start;
        if (_local)
        {
            transform.localPosition = l_position;
        }
        else
        {
            transform.position = l_position;
        }
        if (_timeLeft <= 0f)
        {
            Destroy(this);
        }
    }
}
