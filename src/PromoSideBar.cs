/*
 * A cross-promotion side bar that localizes its title and description for the current app. Each
 * frame it resizes its outline to the UI root height and uses the resulting width to choose
 * between two demo textures. It starts inactive and is shown or hidden through UIPlayTween
 * components; its static wrappers do nothing when no instance is found.
 */
using UnityEngine;
using Rentaza.CrossPromo;

public class PromoSideBar : MonoBehaviour {
	protected static PromoSideBar _instance;

    public UIPlayTween playTweenShow;
    public UIPlayTween playTweenHide;

    public static PromoSideBar instance {
		get {
			if (_instance == null) {
				_instance = FindObjectOfType<PromoSideBar>();
			}
			return _instance;
		}
    }
	public UILabel title;
	public UILabel description;

	public UIWidget outline;
	public Vector2 outlineSizeMini = new Vector2(687f, 460f);
	public Vector2 outlineSizeLarge = new Vector2(855f, 487f);
	public int rootHeightMini = 800;
	public int rootHeightLarge = 1050;

	public UITexture demoTextureLargeTablets;
	public UITexture demoTextureSmallTablets;
	public float outlineSizeDemoLimit = 750f;

	private void Awake() {
		TweenPosition tween = GetComponent<TweenPosition>();
		tween.@from = transform.localPosition;
		// The tween runs between the position at Awake and a point 100 units to the right of it.
		tween.to = transform.localPosition + (Vector3.right * 100f);
		LocalizeText();
		// Text is re-localized on every language change, until the bar is destroyed.
		Localization.OnLanguageChanged += LocalizeText;
	}

	private void OnDestroy() {
		Localization.OnLanguageChanged -= LocalizeText;
	}

	private void LocalizeText() {
		if(title != null) {
			title.text = Localization.Get(RentazaConstants.rentazaApp.app.ToString()+"WorksBestWith");
		}
		if(description != null) {
			if(RentazaConstants.instance.mainToys == RentazaConstants.Toys.Words) {
				description.text = Localization.Get("InsteadOfWords");
			} else if(RentazaConstants.instance.mainToys == RentazaConstants.Toys.Counts) {
				description.text = Localization.Get("InsteadOfMath");
			} else if(RentazaConstants.instance.mainToys == RentazaConstants.Toys.Shapes) {
				description.text = Localization.Get("InsteadOfShapes");
			} else {
				description.text = "Instead of, etc. App Constants not set";
			}
		}
	}

	private void Update() {
		// InverseLerp maps the root height to a 0..1 value between rootHeightMini and
		// rootHeightLarge, clamped, and that value blends the two sizes. For example, height 925
		// gives 0.5 and an outline of 771 by 473.5, which is truncated to 771 by 473.
		Vector2 outlineSize = Vector2.Lerp(outlineSizeMini, outlineSizeLarge, Mathf.InverseLerp(rootHeightMini, rootHeightLarge, outline.root.manualHeight));
		outline.width = (int)outlineSize.x;
		outline.height = (int)outlineSize.y;

		if(demoTextureLargeTablets != null && demoTextureSmallTablets != null) {
			// With the default sizes, widths above 750 select the large-tablet texture: 771 does,
			// while the minimum of 687 does not.
			if(outline.width > outlineSizeDemoLimit) {
				demoTextureLargeTablets.enabled = true;
				demoTextureSmallTablets.enabled = false;
			} else {
				demoTextureLargeTablets.enabled = false;
				demoTextureSmallTablets.enabled = true;
			}
		}
	}

    /// <summary>
    /// Start deactivates the object, so Update stops until something activates it. It claims
    /// _instance only if that field is still empty.
    /// </summary>
    private void Start () {
		if (_instance == null) {
			_instance = this;
		}
        gameObject.SetActive(false);
	}
    
	public void Show () {
        playTweenShow.Play(true);
	}

	public void Hide () {
        playTweenHide.Play(true);
	}

	public static void ShowInstance () {
		if (instance != null) {
			instance.Show();
		}
	}
	
	public static void HideInstance () {
		if (instance != null) {
			instance.Hide();
		}
	}
}
