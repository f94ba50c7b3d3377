/*
 * Positions the arrows of a selection indicator around an element of width w and can resize the
 * indicator to that element.
 */
using UnityEngine;
using UnityEngine.UI;

public class Selector : MonoBehaviour
{
    public RectTransform leftArrow;
    public RectTransform rightArrow;
    public Image centerImage;
    public float borderAdjustment;
    public bool fitToElement;
    public void Adjust(float w, GameObject actualParent)
    {
        if (leftArrow != null)
        {
            // Each arrow sits 48 units outside the element's half-width; for example, w = 200 puts
            // them at x = -148 and x = 148.
            leftArrow.localPosition = new Vector3(-w / 2 - 48, leftArrow.localPosition.y);
        }
        if (rightArrow != null)
        {
            rightArrow.localPosition = new Vector3(w / 2 + 48, rightArrow.localPosition.y);
        }
        // When enabled, the indicator takes the parent's size plus borderAdjustment on both axes.
        if(fitToElement && actualParent.transform.parent is RectTransform){
            RectTransform r = actualParent.transform as RectTransform;
            (transform as RectTransform).sizeDelta = r.sizeDelta + new Vector2(borderAdjustment, borderAdjustment);
        }
    }

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {

    }
}
