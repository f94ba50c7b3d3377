/*
 * Plays a sprite flipbook on whichever of SpriteRenderer, Image or RawImage the object has,
 * checked in that order, and steps one frame each time more than animTime seconds pass. At the end
 * of the frames it returns the object to IxnenexPoolManager, or loops, or else disables things and
 * raises onAnimationDone, in that priority. Restart and Stop let other code rewind it or push it
 * to its end.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class BasicAnimation : MonoBehaviour
{
    private enum Mode
    {
        NONE,
        RENDERER,
        IMAGE,
        RAWIMAGE
    }

    private int index;
    public float animTime;
    private float time;

    public bool shuffle;

    public bool disableGameObjectOnFinish;
    public bool disableComponentOnFinish;

    SpriteRenderer spriteRenderer;
    Image uirenderer;
    RawImage rawrenderer;

    public bool loop = true;
    public bool returnOnFinish = true;

    public Sprite[] animationParts;

    public UnityEvent onAnimationDone;

    private Mode currentMode;

    void OnEnable()
    {
        // Lookups repeat on each enable until a SpriteRenderer is found; if none of the three
        // exists the mode stays NONE and SetSprite does nothing.
        if (spriteRenderer == null)
        {
            spriteRenderer = GetComponent<SpriteRenderer>();
            if(spriteRenderer != null)
            {
                currentMode = Mode.RENDERER;
            }
        }
        if (spriteRenderer == null)
        {
            uirenderer = GetComponent<Image>();
            if(uirenderer != null)
            {
                currentMode = Mode.IMAGE;
            }
        }
        if (spriteRenderer == null && uirenderer == null)
        {
            rawrenderer = GetComponent<RawImage>();
            if (rawrenderer != null)
            {
                currentMode = Mode.RAWIMAGE;
            }
        }

        // Shuffle picks a start frame from 0 to Length - 1 and a random elapsed time from 0 to
        // animTime.
        if (shuffle)
        {
            index = Random.Range(0, animationParts.Length);
            time = Random.Range(0, animTime);
        }
        else
        {
            index = 0;
            time = 0;
        }

        // animationParts needs at least one sprite, since a frame is shown at once.
        SetSprite(animationParts[index]);
    }

    public void SetSprite(Sprite currentSprite)
    {
        switch (currentMode)
        {
            case Mode.RAWIMAGE:
                rawrenderer.texture = currentSprite.texture;
                break;

            case Mode.IMAGE:
                uirenderer.sprite = currentSprite;
                break;

            case Mode.RENDERER:
                spriteRenderer.sprite = currentSprite;
                break;
        }
    }

    void Update()
    {
        time += Time.deltaTime;
        if (time > animTime)
        {
            // time resets to 0 rather than keeping the overshoot, so at most one frame advances
            // per Update.
            time = 0;

            index++;

            if (animationParts.Length <= index) //закончились кадры
            {
                if (returnOnFinish)
                {
                    // Return does nothing for an object the pool did not hand out, so such an
                    // object stays on its last frame.
                    IxnenexPoolManager.Return(gameObject);
                }
                else if (loop)
                {
                    index = 0;
                    SetSprite(animationParts[index]);
                }
                else //события и отключения компонентов
                {
                    // When neither disable flag is set, index stays past the end and this branch
                    // repeats every animTime, invoking the event again.
                    if (disableGameObjectOnFinish)
                    {
                        gameObject.SetActive(false);
                    }
                    if (disableComponentOnFinish)
                    {
                        enabled = false;
                    }

                    if (onAnimationDone != null)
                    {
                        onAnimationDone.Invoke();
                    }
                }
            }
            else //следующий кадр в цикле
            {
                SetSprite(animationParts[index]);
            }
        }
    }

    /// <summary>
    /// Changes only the counter; the sprite updates at the next step, which shows frame idx + 1.
    /// </summary>
    public void SetIndex(int idx)
    {
        index = idx;
    }

    public void Restart()
    {
        // Activating an inactive object runs OnEnable first; the resets after it then override any
        // shuffled start.
        gameObject.SetActive(true);

        index = 0;
        time = 0f;
        SetSprite(animationParts[index]);
    }

    public void Stop() //Ставит первый кадр
    {
        // With index at Length, the next step goes straight to the end-of-frames branch.
        index = animationParts.Length; //Грязновато :)
        SetSprite(animationParts[0]);
    }

    public int GetIndex()
    {
        return index;
    }
}
