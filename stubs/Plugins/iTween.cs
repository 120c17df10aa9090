// Stand-in for the iTween plug-in: MoveBy and MoveTo on "y" over iTween's default time of one
// second, after "delay", then "oncomplete" sent to "oncompletetarget".
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
    const float defaultTime = 1f;

    public static Hashtable Hash(params object[] args)
    {
        var hash = new Hashtable();
        for (int i = 0; i + 1 < args.Length; i += 2) hash[args[i]] = args[i + 1];
        return hash;
    }

    public static void MoveBy(GameObject target, Hashtable args) => Launch(target, args, target.transform.position.y + (float)args["y"]);

    public static void MoveTo(GameObject target, Hashtable args) => Launch(target, args, (float)args["y"]);

    static void Launch(GameObject target, Hashtable args, float toY)
    {
        iTween tween = target.AddComponent<iTween>();
        tween.StartCoroutine(tween.Move(args, toY));
    }

    IEnumerator Move(Hashtable args, float toY)
    {
        if (args["delay"] is float delay) yield return new WaitForSeconds(delay);
        float fromY = transform.position.y;
        for (float t = 0f; t < defaultTime; t += Time.deltaTime)
        {
            // The move is always linear over one second, and any "time" or "easetype" argument is
            // ignored. iTween uses those arguments, and its default easing is easeOutExpo.
            SetY(fromY + (toY - fromY) * (t / defaultTime));
            yield return null;
        }
        SetY(toY);
        if (args["oncompletetarget"] is GameObject completeTarget && args["oncomplete"] is string message) completeTarget.SendMessage(message);
        Destroy(this);
    }

    void SetY(float y) => transform.position = new Vector3(transform.position.x, y, transform.position.z);
}
