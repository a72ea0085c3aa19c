using UnityEngine;
using UnityEngine.UI;

public class BgMove : MonoBehaviour {

    private RawImage rimg_Bg;

    void Awake ()
    {
        rimg_Bg = GetComponent<RawImage>();
    }

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {

        // Scrolls the texture sideways by 0.2 UV units per second, so a repeating texture wraps
        // once every 5 seconds.
        float r = rimg_Bg.uvRect.x + Time.deltaTime * .2f;

        rimg_Bg.uvRect = new Rect(r, 0, 1, 1);

	}
}
