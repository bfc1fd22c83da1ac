/*
 * Shows a device-sized splash image, fades it out to reveal a second image, then loads the game
 * scene. Awake picks the iPad or iPhone textures and caps the frame rate. Update waits three
 * frames, then counts timer down from FADE_TIME, while OnGUI draws texture2 opaque under texture1
 * at the current alpha.
 */
using UnityEngine;

public class SecondSplashScreen : MonoBehaviour
{
    const float FADE_TIME = 0.3f;
 
    // Textures
   
    Texture2D texture1;
    public Texture2D ipadTexture1;
    public Texture2D iphoneTexture1;

    Texture2D texture2;
    public Texture2D ipadTexture2;
    public Texture2D iphoneTexture2;
	
    bool isActive;
    bool loadLevel;
    Rect fullScreenRect = new Rect(0,0,640,480);
    float timer = FADE_TIME;
    float alpha = 1;
    int framesDelayed = 0;
 
    void Awake ()
    {
        if (SystemIdentifier.instance.IsIpadResolution())
		{
			texture1 = ipadTexture1;
			texture2 = ipadTexture2;
		}
		else
		{
			texture1 = iphoneTexture1;
			texture2 = iphoneTexture2;
		}

		if (Progression.StaticLorlaLioDevice == null)
		{
		}

		Application.targetFrameRate = 60;
    }
 
    // Use this for initialization
    void Start ()
    {
		isActive = true;
    }

    // Update is called once per frame
	void Update ()
	{
        if (framesDelayed < 3)
        {
            framesDelayed++;
            return;
        }

        if (loadLevel)
        {
            Application.LoadLevel("TopDown_6Lanes");
        }
        else if (isActive && timer > 0)
        {
			timer -= Time.deltaTime;
            
            // Alpha follows the countdown, so 0.15 s left gives 0.5; with no texture2, alpha stays
            // 1 and texture1 shows fully until the load.
            if (texture2 != null)
                alpha = timer / FADE_TIME;

			if (timer <= 0)
			{	
                if (texture2 != null)
                    alpha = 0;

                // The scene loads on the next Update, after OnGUI has drawn this final frame.
                loadLevel = true;                
            }		
		}
	}
	
	void OnGUI()
	{
		if (isActive)
		{
			Color white = Color.white;

			// The rectangle is resized on every GUI pass, so its 640 by 480 starting size is never
			// drawn.
			fullScreenRect.width = Screen.width;
			fullScreenRect.height = Screen.height;            

            if (texture2 != null)
            {
                SetGUIColor(white, 1);
                GUI.DrawTexture(fullScreenRect, texture2, ScaleMode.ScaleAndCrop);
            }

            SetGUIColor(white, alpha);
			GUI.DrawTexture(fullScreenRect, texture1, ScaleMode.ScaleToFit);
		}
	}

    public static void SetGUIColor(Color color, float alpha)
    {
        // Color is a struct, so only this copy's alpha changes before it becomes the GUI tint.
        color.a = alpha;
        GUI.color = color;
    }
}
