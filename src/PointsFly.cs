/*
 * Animates one cash pop-up on unscaled time: it rises, grows by a third per second and loses a
 * quarter of alpha per second, then destroys itself after 3 s.
 */
using UnityEngine;

public class PointsFly : MonoBehaviour {

    UnityEngine.UI.Text text;
    float speed;
    float scale;
    float t;
    float acc = 1f / 2f;

    public void Init(int points, Vector3 screenPos, string addTxt)
    {
        text = GetComponent<UnityEngine.UI.Text>();

		speed = 200f;
		text.text = addTxt + " " + points.ToString()+" $";
        scale = 1f;
        t = 0f;

        text.fontSize = 21;
    }

    void Update()
    {
        Vector3 pos = transform.position;
        pos.y += speed * Time.unscaledDeltaTime;
        // Speed gains 0.5 per frame, not per second.
        speed += acc;
        transform.position = pos;

        scale += Time.unscaledDeltaTime / 3f;
        transform.localScale = new Vector3(scale, scale, 1f);

        t += Time.unscaledDeltaTime;

        Color c = text.color;
        c.a -= Time.unscaledDeltaTime / 4f;
        text.color = c;

        if (t > 3f)
            Destroy(gameObject);
    }
}
