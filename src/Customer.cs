/*
 * Shows the delayed outcome of a customer's purchase attempt. A Trigger call stores a countdown
 * and whether it succeeds. Once Update runs the countdown to zero, it either spawns a success
 * effect and runs the stored callback, or plays the fail sound and spawns the failure effect.
 */
using UnityEngine;

public class Customer : MonoBehaviour
{
    [HideInInspector]
    public bool attemptedpurchase = false;
    private float attemptTime = 0;
    private bool successful = false;

    private OnPurchaseCallback activeCallback = null;

    public delegate void OnPurchaseCallback();


    public void TriggerPurchase(float timeLeft, OnPurchaseCallback _onPurchaseCb)
    {
        activeCallback = _onPurchaseCb;
        attemptTime = timeLeft;
        successful = true;
    }

    /// <summary>
    /// Leaves any callback from an earlier TriggerPurchase in place; it is not run, because
    /// successful is false.
    /// </summary>
    public void TriggerCancel(float timeLeft)
    {
        attemptTime = timeLeft;
        successful = false;
    }

    private void OnEnable()
    {
        attemptedpurchase = false;
    }

    private void Start()
    {
        
    }
    
    private void Update()
    {
        // The countdown only runs while attemptedpurchase is true; the outcome fires once, since
        // attemptTime then stays at or below zero.
        if (attemptedpurchase && attemptTime > 0)
        {
            attemptTime -= Time.deltaTime;
            if (attemptTime <= 0)
            {
                if (successful) {
                    IxnenexPoolManager.Create(EffectDirector.activeDirector.yesEffectPrefab, transform.position + new Vector3(0f, 5f), Quaternion.identity);
                    if (activeCallback != null)
                    {
                        activeCallback();
                    }
                } else
                {
                    MusicHandler.currentHandler.PlayAudio(MusicHolder.instance.failSound, 1f, 1f, 0.8f, true);
                    IxnenexPoolManager.Create(EffectDirector.activeDirector.noEffectPrefab, transform.position + new Vector3(0f, 5f), Quaternion.identity);
                }
            }
        }
    }
}
