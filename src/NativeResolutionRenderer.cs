using UnityEngine;

public class NativeResolutionRenderer : MonoBehaviour {

    public RenderTexture screen_renderTexture; //Reference to screen_renderTexture.
    public Vector2 destinationResolution = new Vector2(300, 400);
    public bool isUI; //Is this render texture to be used for UI.

    static float maxDepth = 0; //This will get the camera with highest depth, so that it would show in top.
    Camera camera;

    // Use this for initialization
    void Start () {
        camera = GetComponent<Camera>();

        if (!isUI)
        {
            camera.rect = new Rect(0, 0, destinationResolution.x / Screen.width, destinationResolution.y / Screen.height);
            if(camera.depth > maxDepth)
            {
                maxDepth = camera.depth;
            }
        }
        else
        {
            camera.rect = new Rect(0, 0, 1, 1); //This will allow for non-matching (even if different sized element) to overlay this texture.
        }
        
		camera.targetTexture = screen_renderTexture; //This will allow for native resolution without blurness, On reaching the top in the heirarchy.
    }

    void OnRenderImage(RenderTexture src, RenderTexture dest)
    {
        src.filterMode = FilterMode.Point; //This is used so that we can have normal 2d pixel art.
        Graphics.Blit(src, dest);
    }    
}
