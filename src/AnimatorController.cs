using UnityEngine;

public class AnimatorController : MonoBehaviour
{
    public Animator anim;

    public void SetBool(string name, bool value)
    {
        anim.SetBool(name, value);
    }

    public bool GetBool(string name)
    {
        return anim.GetBool(name);
    }

    public void SetFloat(string name, float value)
    {
        anim.SetFloat(name, value);
    }

    public float GetFloat(string name)
    {
        return anim.GetFloat(name);
    }

    public void SetTrigger(string name)
    {
        anim.SetTrigger(name);
    }

    public void SetAnimatorState(bool state)
    {
        anim.enabled = state;
    }
}
