/*
 * Shows a character portrait chosen by a key from CharacterPortraitStrings. An empty key hides the
 * image. Any other key enables it, picks the matching sprite and sizes the image to three times
 * the sprite's pixel size.
 */
using UnityEngine;
using UnityEngine.UI;

public class CharacterPortrait : MonoBehaviour
{
    /// <summary>
    /// Both shown and resized here, so its RectTransform size is overwritten on every non-empty
    /// Show.
    /// </summary>
    public Image characterImage;

    /// <summary>
    /// There is one sprite field per portrait key; a new key needs a field here and a case in Show.
    /// </summary>
    public Sprite uncleSprite;
    public Sprite ashSprite;
    public Sprite carrotSprite;
    public Sprite carrotSpriteSad;
    public Sprite wisemanSprite;
    public Sprite yvoSprite;
    public Sprite oraSprite;
    public Sprite ianSprite;
    public Sprite neaSprite;
    public Sprite iraSprite;
    public Sprite iraSpriteGrumpy;
    public Sprite samSprite;

    public void Show(string key)
    {
        // A null key is not equal to string.Empty, so it takes the else branch and matches no
        // case.
        if (key == string.Empty)
        {
            characterImage.enabled = false;
        }
        else
        {
            characterImage.enabled = true;

            // Matching is exact and case-sensitive; the sad and grumpy keys pick their own
            // sprites. A key that matches no case leaves the previous sprite in place, still
            // enabled.
            switch (key)
            {
                case CharacterPortraitStrings.ASH_CHAR:
                    {
                        characterImage.sprite = ashSprite;
                        break;
                    }

                case CharacterPortraitStrings.UNCLE_CHAR:
                    {
                        characterImage.sprite = uncleSprite;
                        break;
                    }

                case CharacterPortraitStrings.CARROT_CHAR:
                    {
                        characterImage.sprite = carrotSprite;
                        break;
                    }

                case CharacterPortraitStrings.CARROT_CHAR_SAD:
                    {
                        characterImage.sprite = carrotSpriteSad;
                        break;
                    }

                case CharacterPortraitStrings.WISEMAN_CHAR:
                    {
                        characterImage.sprite = wisemanSprite;
                        break;
                    }

                case CharacterPortraitStrings.YVO_CHAR:
                    {
                        characterImage.sprite = yvoSprite;
                        break;
                    }

                case CharacterPortraitStrings.ORA_CHAR:
                    {
                        characterImage.sprite = oraSprite;
                        break;
                    }

                case CharacterPortraitStrings.IAN_CHAR:
                    {
                        characterImage.sprite = ianSprite;
                        break;
                    }

                case CharacterPortraitStrings.NEA_CHAR:
                    {
                        characterImage.sprite = neaSprite;
                        break;
                    }

                case CharacterPortraitStrings.IRA_CHAR:
                    {
                        characterImage.sprite = iraSprite;
                        break;
                    }

                case CharacterPortraitStrings.IRA_CHAR_GRUMPY:
                    {
                        characterImage.sprite = iraSpriteGrumpy;
                        break;
                    }

                case CharacterPortraitStrings.SAM_CHAR:
                    {
                        characterImage.sprite = samSprite;
                        break;
                    }
            }

            // Scales by three from the sprite's rect in pixels: a 32 × 48 sprite becomes 96 × 144.
            // An unmatched key resizes to the previous sprite.
            characterImage.rectTransform.sizeDelta = new Vector2(characterImage.sprite.rect.width * 3f, characterImage.sprite.rect.height * 3f);
        }
    }
}
