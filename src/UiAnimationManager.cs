/*
 * Drives Animator parameters for hover and switch animations from UI events. Each toggle handler
 * sends the inverted flag to the animator's "on" bool, then stores it. The flags are static, so
 * all instances share one state per switch.
 */
using UnityEngine;

public class UiAnimationManager : MonoBehaviour
{
    public static bool ToggleFullscreen_Switch_is_on;
    public static bool ToggleAutostart_is_on;

    public void MouseEnter(Animator animator)
    {
        animator.SetBool("MouseEnter", true);
    }
    public void MouseExit(Animator animator)
    {
        animator.SetBool("MouseEnter", false);
    }
    public void ToggleFullscren_SwitchOn(Animator animator)
    {
        ToggleSwitchOn(animator, !ToggleFullscreen_Switch_is_on);
        ToggleFullscreen_Switch_is_on = !ToggleFullscreen_Switch_is_on;
    }
    public void ToggleAutostart_SwitchOn(Animator animator)
    {
        ToggleSwitchOn(animator, !ToggleAutostart_is_on);
        ToggleAutostart_is_on = !ToggleAutostart_is_on;
    }

    public static void ToggleSwitchOn(Animator animator, bool set_on)
    {
        animator.SetBool("on", set_on);
    }
}
