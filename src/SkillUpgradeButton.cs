/*
 * Levels up one captain skill, found by skill_id in Awake. Init decides whether leveling is
 * allowed at all. OnPress then checks spare points, that permission and the skill's own check, and
 * on success levels the skill, sends an EXP_GAINED message and redraws the level text through
 * Refresh.
 */
using TMPro;
using UnityEngine;

public class SkillUpgradeButton : MonoBehaviour
{
    public string skill_id;
    public UnlockableSkill actualSkill;
    public TextMeshProUGUI levelIndicator;
    /// <summary>
    /// Stays false until Init is called, so a button never given permission only shows the hint
    /// toast.
    /// </summary>
    bool canLevelUp = false;

    public void Awake()
    {
        actualSkill = Profile.getInstance().activeSession.captain.gameSkills.getSkill(skill_id);
        Refresh();
    }

    public void Init(bool _canLevelUp)
    {
        canLevelUp = _canLevelUp;
        Debug.Log("Can level up?" + canLevelUp);
    }

    public void OnPress()
    {
        if (actualSkill != null)
        {
            Profile prof = Profile.getInstance();
            // Without spare points the permission is never checked; the player is told to get more
            // experience.
            if (prof.activeSession.captain.HasSparePoints())
            {
                Debug.Log("Can level up on press?" + canLevelUp);
                if (canLevelUp)
                {
                    // If the skill's own check fails, the press does nothing and shows no toast.
                    if (actualSkill.CanLevelUp())
                    {
                        MusicHandler.currentHandler.PlayAudio(MusicHolder.instance.successSound);
                        ToastPanel.activeToastPanel.Show(TranslationHandler.Translate("you_feel_stronger"), false);
                        actualSkill.LevelUp();
                        SingletonTemplate<ObserverEngine>.instance.SendGameMessage("EXP_GAINED", new ObserverEngine.ObserverMessage("SKILL_LEARNED"));
                        Refresh();
                    }
                }
                else
                {
                    ToastPanel.activeToastPanel.Show(TranslationHandler.Translate("seek_knowledge_of_giants"));
                }
            }
            else
            {
                ToastPanel.activeToastPanel.Show(TranslationHandler.Translate("get_more_experience"));
            }
        }
    }

    public void Refresh()
    {
        if (actualSkill != null)
        {
            // Shows level over maximum, e.g. 2/5; a skill_id with no matching skill shows N/A
            // instead.
            levelIndicator.text = actualSkill.level + "/" + actualSkill.max_level;
        }
        else
        {
            levelIndicator.text = "N/A";
        }

    }

    public void OnSelect()
    {
        if (actualSkill != null)
        {
            // The hint is placed at the parent's position inside the grandparent, with the
            // great-grandparent passed as a further rect; its description depends on canLevelUp.
            EffectDirector.activeDirector.ShowHint(EffectDirector.activeDirector.errorHintPrefab, (transform.parent.transform.parent as RectTransform), transform.parent.position, actualSkill.GetTranslatedName(), actualSkill.GetTranslatedDescription(canLevelUp), true, new Vector2(0f, 0.5f), transform.parent.transform.parent.transform.parent as RectTransform, new Vector2(0.5f, 0f), false);
        }
    }
}
