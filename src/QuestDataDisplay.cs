/*
 * Writes a quest's name, description, reward and ticket reward into four text labels, with the two
 * amounts shown as plain integer text.
 */
using UnityEngine;
using TMPro;

public class QuestDataDisplay : MonoBehaviour
{
    public TextMeshProUGUI questName;
    public TextMeshProUGUI description;
    public TextMeshProUGUI reward;
    public TextMeshProUGUI ticketReward;

    public void Init(string _name, string _desc, int _reward, int _tickets)
    {
        questName.text = _name;
        description.text = _desc;

        reward.text = _reward.ToString();
        ticketReward.text = _tickets.ToString();
    }
}
