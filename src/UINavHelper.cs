/*
 * A pointer that slides from a start point to a target and repeats every two seconds. It starts
 * from the mouse position, or from the screen origin when a gamepad is active. The target is
 * either a screen point or a world point projected through the main camera each frame.
 */
using UnityEngine;

public class UINavHelper : MonoBehaviour
{
    private float lifeTime;
    private Vector2 uiTarget;
    private float POINTERTIME = 2f;
    private bool isUiTarget;

    public void Init(Vector2 _target, bool _isUiTarget)
    {
        this.gameObject.SetActive(true);
        lifeTime = 0f;
        this.uiTarget = _target;
        this.isUiTarget = _isUiTarget;
    }

    public void Update()
    {
        lifeTime += Time.deltaTime;
        Vector2 target = (isUiTarget) ? uiTarget : (Vector2)Camera.main.WorldToScreenPoint(uiTarget);
        if (SingletonTemplate<ControllerEngine>.instance.activeControllerType[0] == ControllerEngine.CONTROL_TYPE.GAMEPAD)
        {
            // lifeTime % 2 / 2 loops from 0 to 1, so at 3 seconds the pointer is halfway along.
            transform.position = Vector3.Lerp(Vector2.zero, target, (lifeTime % POINTERTIME) / POINTERTIME);
        }
        else
        {
            transform.position = Vector3.Lerp(Input.mousePosition, target, (lifeTime % POINTERTIME) / POINTERTIME);
        }
    }
}
