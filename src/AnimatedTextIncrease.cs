/*
 * Shows an integer in a TextMeshPro label and eases it toward a target over fillTime seconds.
 * SetValue snaps the shown, start and target values with no animation. AddValue raises the target
 * and restarts the countdown from the number currently shown. Update eases with SmoothStep until
 * the countdown ends, then shows the exact target and fires any stored callback once.
 */
using UnityEngine;
using TMPro;

public class AnimatedTextIncrease : MonoBehaviour
{
    public float fillTime = 0.25f;

    int currentVal;
    int initialVal;
    int finalVal;

    private string prefix = string.Empty;

    public bool unscaledTime;

    public TextMeshProUGUI text;

    float lastTime;

    OnDoneCallback cb;
    
    public void SetPrefix(string _prefix, bool _unscaledTime)
    {
        prefix = _prefix;
        unscaledTime = _unscaledTime;
    }
        
    void Update()
    {
        // lastTime is the remaining countdown; at zero or below, Update leaves the text alone.
        if (lastTime > 0)
        {
            if (unscaledTime)
            {
                lastTime -= Time.unscaledDeltaTime;
            }
            else
            {
                lastTime -= Time.deltaTime;

            }

            if (lastTime <= 0)
            {
                currentVal = finalVal;
                RefreshText();
                if (cb != null)
                {
                    cb();
                    cb = null;
                }
            }
            else
            {
                // lastTime / fillTime falls from 1 to 0, so the value moves from initialVal to
                // finalVal; e.g. going 0 to 100, the halfway point gives 50, truncated by the
                // cast.
                currentVal = (int)Mathf.SmoothStep(finalVal, initialVal, lastTime / fillTime);

                RefreshText();
            }
        }
    }

    private void RefreshText()
    {
        if (prefix == string.Empty)
        {
            text.text = currentVal.ToString();
        }
        else
        {
            text.text = string.Format(prefix, currentVal);
        }
    }

    public delegate void OnDoneCallback();
    public void SetValue(int val)
    {
        currentVal = val;
        finalVal = val;
        initialVal = val;
        RefreshText();

    }

    public void SetValue(int val, OnDoneCallback onDoneCb)
    {
        SetValue(val);
        cb = onDoneCb;
    }

    public void AddValue(int val)
    {
        lastTime = fillTime;


        finalVal += val;

        initialVal = currentVal;
    }
}
