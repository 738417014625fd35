/*
 * Captures game images into textures kept on a single shared instance. The images are a 4:5
 * screenshot with a logo blended in, a full-screen screenshot, and a skin image rendered by a
 * secondary camera into a render texture. Awake scales the logo and padding to the current screen
 * width and caches the logo's pixels, so the logo screenshot depends on Awake having run. Each
 * capture destroys its previous texture and then waits for the end of the frame, because
 * ReadPixels needs a finished frame. Results appear only when the coroutine finishes, and only the
 * skin capture reports completion, through its callback.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class CaptureScreenshot : MonoBehaviour
{
    /// <summary>
    /// Shared instance, set by the first Awake. Later copies destroy their GameObject.
    /// </summary>
    public static CaptureScreenshot instance;
    
    public Texture2D ScreenshotWithLogoTexture {
        get => screenshotWithLogoTexture;
    }
    
    public Texture2D ScreenshotTexture {
        get => screenshotTexture;
    }

    public Texture2D SkinShotTexture {
        get => skinShotTexture;
    }
    
    [SerializeField] private Camera secondaryCamera;
    [SerializeField] private RenderTexture skinRenderTexture;
    [SerializeField] private SkinShotCanvas skinShotCanvas;
    
    public CanvasScaler cs;
    public Texture2D iconTexture;
    
    /// <summary>
    /// Set in the inspector in reference-resolution pixels. Awake rescales them to screen pixels.
    /// </summary>
    public int paddingX;
    public int paddingY;
    
    private Texture2D screenshotWithLogoTexture;
    private Texture2D screenshotTexture;
    private Texture2D skinShotTexture;
    
    /// <summary>
    /// Logo pixels cached by column then row, as iconPixels[x][y], so the blend loop reads them
    /// without calling GetPixel on the logo.
    /// </summary>
    Color[][] iconPixels;
    
    private void Awake()
    {
        
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            Destroy(gameObject);
        }

        // Scale from canvas reference width to real screen width; referenceResolution.x is a
        // float, so this division keeps its fraction. Example: reference 1080 on a 1440-wide
        // screen gives 1.333, so a 300-pixel logo becomes 400.
        float ratio = (Screen.width / cs.referenceResolution.x);
        
        paddingX = (int)(paddingX * ratio);
        paddingY = (int)(paddingY * ratio);
        
        iconTexture = ScaledTexture(iconTexture, (int)(iconTexture.width * ratio), (int)(iconTexture.height * ratio));
        
        Color[] cpix = iconTexture.GetPixels();
        iconPixels = new Color[iconTexture.width][];
        
        for (int x = 0; x < iconTexture.width; x++)
        {
            iconPixels[x] = new Color[iconTexture.height];
            
            for (int y = 0; y < iconTexture.height; y++)
            {
                // GetPixels returns rows from the bottom up, so pixel (x, y) sits at x + y *
                // width.
                iconPixels[x][y] = cpix[x + y * iconTexture.width];
            }
        }
    }

    public void TakeScreenshotWithLogo()
    {
        StartCoroutine(TakeScreenshotWithLogoCoroutine());
    }

    /// <summary>
    /// Captures a centred 4:5 crop of the full screen height, or of the full width on a screen
    /// narrower than 4:5, and blends the logo into it.
    /// </summary>
    public IEnumerator TakeScreenshotWithLogoCoroutine()
    {
        if (screenshotWithLogoTexture != null)
        {
            Destroy(screenshotWithLogoTexture);
        }
        
        yield return new WaitForEndOfFrame();
        
        int height = Screen.height;
        // Integer division runs before the multiply, so the width is rounded down to a multiple of
        // 4. Example: height 1920 gives 384 * 4 = 1536.
        int width = height / 5 * 4;
        // On a screen narrower than 4:5, the crop takes the full width instead. Example: 1080x1920
        // gives width 1080 and height 270 * 5 = 1350, read from y = 285.
        if (width > Screen.width)
        {
            width = Screen.width;
            height = width / 4 * 5;
        }
        int gap = (Screen.width - width) / 2;

        screenshotWithLogoTexture = new Texture2D(width,height, TextureFormat.RGB24, false);
        screenshotWithLogoTexture.ReadPixels(new Rect(gap, (Screen.height - height) / 2, width, height), 0, 0);
        
        int i;
        int j;
        // Centers the logo horizontally. Texture y counts from the bottom, so paddingY places it
        // above the bottom edge.
        int iconGap = (width - iconPixels.Length) / 2;
        
        for (i = 0; i < iconPixels.Length; i++)
        {
            for (j = 0; j < iconPixels[i].Length; j++)
            {
                // Blends by the logo's alpha: 0 keeps the screenshot pixel and 1 replaces it. The
                // result is stored in an RGB24 texture, so it has no alpha.
                screenshotWithLogoTexture.SetPixel( iconGap + i, paddingY + j, Color.Lerp(screenshotWithLogoTexture.GetPixel(iconGap + i, paddingY+j), iconPixels[i][j], iconPixels[i][j].a / 1f));
            }
        }
        
        // Uploads the SetPixel changes to the GPU. Without this step the texture keeps only the
        // plain screenshot.
        screenshotWithLogoTexture.Apply();
    }

    public void TakeScreenshot()
    {
        StartCoroutine(TakeScreenshotCoroutine());
    }

    public IEnumerator TakeScreenshotCoroutine()
    {
        if (screenshotTexture != null)
        {
            Destroy(screenshotTexture);
        }
        
        yield return new WaitForEndOfFrame();

        int width = Screen.width;
        int height = Screen.height;
        
        screenshotTexture = new Texture2D(width,height, TextureFormat.RGB24, false);
        screenshotTexture.ReadPixels(new Rect(0, 0, width, height), 0, 0);
        screenshotTexture.Apply();
    }

    public void TakeSkinShoot(int skinIndex, Action onComplete)
    {
        StartCoroutine(TakeSkinShootCoroutine(skinIndex, onComplete));
    }

    public IEnumerator TakeSkinShootCoroutine(int skinIndex, Action onComplete)
    {
        if (skinShotTexture != null)
        {
            Destroy(skinShotTexture);
        }

        // The skin is set and the camera switched on before waiting, so the next frame shows the
        // chosen skin.
        skinShotCanvas.SetSkin(skinIndex);
        secondaryCamera.gameObject.SetActive(true);
        
        yield return new WaitForEndOfFrame();

        secondaryCamera.Render();

        // ReadPixels reads from the active render texture, so the skin target must be active here.
        // Resetting it to null afterwards sends later reads back to the screen.
        RenderTexture.active = skinRenderTexture;

        skinShotTexture = new Texture2D(skinRenderTexture.width, skinRenderTexture.height, TextureFormat.RGB24, false);
        skinShotTexture.ReadPixels(new Rect(0, 0, skinRenderTexture.width, skinRenderTexture.height), 0, 0);
        skinShotTexture.Apply();

        RenderTexture.active = null;
        
        secondaryCamera.gameObject.SetActive(false);

        // Takes its name from the skin store entry at the same index, so skinIndex must be valid
        // there too.
        skinShotTexture.name = SkinStoreManager.Instance.SkinStore.skinObjects[skinIndex].name;
        onComplete?.Invoke();
    }

    /// <summary>
    /// Copies pixels into a new mipmapped ARGB32 texture. Nothing here calls Apply, so the pixels
    /// are set on the CPU side only.
    /// </summary>
    public static Texture2D DublicateTexture(Texture2D src)
    {
        var tex = new Texture2D(src.width, src.height, TextureFormat.ARGB32, true);
        tex.SetPixels32(src.GetPixels32());
        return tex;
    }

    /// <summary>
    /// Resizes a texture on the GPU. GPUScale draws src into a new render texture and makes it the
    /// render target, and ReadPixels then copies that target back into a new readable texture.
    /// </summary>
    public static Texture2D ScaledTexture(Texture2D src, int width, int height, FilterMode mode = FilterMode.Trilinear)
    {
        Rect rect = new Rect(0, 0, width, height);
        GPUScale(src, width, height, mode);
        Texture2D current = new Texture2D(width, height, TextureFormat.ARGB32, true);
        current.Resize(width, height);
        current.ReadPixels( rect, 0, 0, true);
        // Frees the scaling target and gives rendering back to the screen.
        RenderTexture target = RenderTexture.active;
        RenderTexture.active = null;
        target.Release();
        return current;
    }
    
    static void GPUScale(Texture2D src, int width, int height, FilterMode fmode)
    {
        src.filterMode = fmode;
        // Rebuilding mipmaps lets trilinear filtering sample the right level when the texture is
        // shrunk.
        src.Apply(true);
        
        RenderTexture rt = new RenderTexture(width, height, 32);
        
        Graphics.SetRenderTarget(rt);
        
        // Maps the unit square onto the whole target, so the Rect(0,0,1,1) draw fills it. The
        // transparent clear keeps alpha at zero wherever nothing is drawn.
        GL.LoadPixelMatrix (0, 1, 1, 0);
        
        GL.Clear(true, true, new Color(0,0,0,0));
        
        Graphics.DrawTexture(new Rect(0,0,1,1), src);
    }
}
