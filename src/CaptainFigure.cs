/*
 * Walks the captain horizontally toward the main camera's x inside a strip bounded by the
 * renderer's island list, holding y at basePos. Each frame Update moves it only when three things
 * hold: it is inside the strip, the camera is over 5 units away, and the bound it walks toward is
 * over 5 units off. Otherwise the animation is switched off.
 */
using UnityEngine;

public class CaptainFigure : MonoBehaviour
{

    private BasicAnimation animation;
    private IslandRenderer iRenderer;

    private const float CAPTAIN_SPEED = 50f;
    private const float MIN_MOVE_DISTANCE = 5f;
    private float basePos;

    private const float RIGHT_BORDER = 1f;

    private void Start()
    {

    }

    /// <summary>
    /// Update does nothing until this sets iRenderer.
    /// </summary>
    public void Init(IslandRenderer _renderer, float _basePos)
    {
        animation = GetComponent<BasicAnimation>();
        iRenderer = _renderer;
        basePos = _basePos;
    }

    private void Update()
    {

        if (iRenderer != null)
        {
            // The strip runs from the first island's x - 50 to the last island's x + 1.
            if (transform.position.x > iRenderer.islandList[0].transform.position.x - CAPTAIN_SPEED)
            {
                if (transform.position.x < iRenderer.islandList[iRenderer.islandList.Count - 1].transform.position.x + RIGHT_BORDER)
                {
                    if (Mathf.Abs(Camera.main.transform.position.x - transform.position.x) > MIN_MOVE_DISTANCE)
                    {
                        // Example: a first island at 0 puts the left bound at -50; a captain at
                        // -47 with the camera to its left is only 3 from it and stays put.
                        if (Camera.main.transform.position.x < transform.position.x && Mathf.Abs(transform.position.x -(iRenderer.islandList[0].transform.position.x - CAPTAIN_SPEED)) > MIN_MOVE_DISTANCE || Camera.main.transform.position.x > transform.position.x && Mathf.Abs(transform.position.x -( iRenderer.islandList[iRenderer.islandList.Count - 1].transform.position.x + RIGHT_BORDER)) > MIN_MOVE_DISTANCE)
                        {
                            if (!animation.enabled)
                            {
                                animation.enabled = true;
                            }
                            transform.position = Vector3.MoveTowards(transform.position, new Vector3(Camera.main.transform.position.x, basePos, transform.position.z), CAPTAIN_SPEED * Time.deltaTime);
                            // A step past a bound snaps back to 14 left of the first island, or
                            // exactly onto the last island's x.
                            if (transform.position.x <= iRenderer.islandList[0].transform.position.x - CAPTAIN_SPEED)
                            {
                                transform.position = new Vector3(iRenderer.islandList[0].transform.position.x - 14f, basePos, transform.position.z);
                            } else if (transform.position.x >= iRenderer.islandList[iRenderer.islandList.Count - 1].transform.position.x + RIGHT_BORDER)
                            {
                                transform.position = new Vector3(iRenderer.islandList[iRenderer.islandList.Count - 1].transform.position.x + RIGHT_BORDER - RIGHT_BORDER, basePos, transform.position.z);
                            }
                            return;
                        }
                    }
                    animation.enabled = false;
                    return;

                }
            }
            if (animation.enabled)
            {
                animation.enabled = false;
            }
        }
    }

}
