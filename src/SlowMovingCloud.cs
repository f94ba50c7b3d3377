/*
 * Drifts left at speed with a sine bob. Once past -Screen.width / 2 and unseen by any camera, it
 * jumps to x = Screen.width × 2 / 3 and a random height within ± Camera.main.orthographicSize.
 */
using UnityEngine;
using DG.Tweening;

public class SlowMovingCloud : MonoBehaviour {	

	public float speed;
	public float dy;

	SpriteRenderer sr;

	void Awake () {
		sr = GetComponent<SpriteRenderer>();
	}
	
	void Start () {
	}

	void Update () {
		transform.Translate(-speed * Time.deltaTime, dy * Mathf.Sin(Time.timeSinceLevelLoad) * Time.deltaTime, 0);

		if(transform.position.x < -Screen.width / 2 && !sr.isVisible) {
			transform.position = new Vector2(Screen.width * 2 / 3, Random.Range(-Camera.main.orthographicSize, Camera.main.orthographicSize));
		}
	}
}
