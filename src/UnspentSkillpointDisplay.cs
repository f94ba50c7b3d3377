/*
 * Badge showing the captain's unspent skill points, scaled to zero when there are none. Awake
 * registers for EXP_GAINED and reads the session, so an active session must exist by then. It
 * refreshes on EXP_GAINED when the first data item is true, or on SKILL_LEARNED.
 */
using TMPro;
using UnityEngine;

public class UnspentSkillpointDisplay : MonoBehaviour, ObserverEngine.ObserverListener
{
    public TextMeshProUGUI displayText;
    private Captain captain;

    public void Awake()
    {
        SingletonTemplate<ObserverEngine>.instance.AddListener("EXP_GAINED", this);
        this.captain = Profile.getInstance().activeSession.captain;
        this.Refresh();
    }

    public void Receive(ObserverEngine.ObserverMessage message)
    {
        if (message.key == "EXP_GAINED")
        {
            // data[0] must be a boxed bool; false skips the refresh.
            if (!(bool) message.data[0])
                return;
            this.Refresh();
        }
        else
        {
            // SKILL_LEARNED comes on the EXP_GAINED channel, from SkillUpgradeButton.
            if (!(message.key == "SKILL_LEARNED"))
                return;
            this.Refresh();
        }
    }

    public void Refresh()
    {
        if (Profile.getInstance().activeSession.captain.GetSparePoints() > 0)
        {
            this.transform.localScale = Vector3.one;
            this.displayText.text = Profile.getInstance().activeSession.captain.GetSparePoints().ToString();
        }
        else
            this.transform.localScale = Vector3.zero;
    }
}
