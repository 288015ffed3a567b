/*
 * Shows a star-rating popup and routes the result. On the session's first Start, it records the
 * first-use time. It opens the popup automatically once more than popupHeadstart hours have passed
 * since first use and more than popupInterval hours since it was last shown, unless the don't-show
 * flag is set. The rate and email buttons set that flag and open the parental gate, whose success
 * callback opens the store page or a mail link.
 */
using UnityEngine;

public class RateusStarController : MonoBehaviour, IParentalGateCallback
{
    private enum PG_ACTION
    {
        RATEUS,
        EMAIL
    }

    private static readonly int ANIM_TRIGGER_RESET    = Animator.StringToHash("Reset");
    private static readonly int ANIM_TRIGGER_RATE_HIGH   = Animator.StringToHash("RateHigh");
    private static readonly int ANIM_TRIGGER_RATE_LOW = Animator.StringToHash("RateLow");

    /// <summary>
    /// Static, so the automatic check runs once per app session even if the component is created
    /// again.
    /// </summary>
    private static bool INIT_SESSION = false;

    private const string SEND_MAIL_FORMAT = "mailto:{0}?subject={1}";
    private const string KEY_FIRST_DATE = "rateus-star-first-date";
    private const string KEY_DONT_SHOW = "rateus-star-dont-show";
    private const string KEY_LAST_DATE = "rateus-star-last-time";

    public static RateusStarController Instance { get; private set; }

    private GameObject popup = null;
    private Animator animator = null;
    private PG_ACTION pgAction = PG_ACTION.RATEUS;

    [Header("App Setup")]
    public Color themeColor = new Color(0.22f, 0.49f, 0.86f);
    public string iosStore = "www.apple.com";
    public string androidStore = "www.google.com";
    public string email = "feedback@studio.example";

    [Header("Configuration")]
    public bool autoPopupEnabled = true;
    public float popupHeadstart = 24f;
    public float popupInterval = 72f;

    void Awake()
    {
        Instance = this;

        animator = gameObject.GetComponentInChildren<Animator>(true);
        popup = transform.GetChild(0).gameObject;

        CloseRateus();
        UpdateThemeColors();
    }

    void Start()
    {
        if (INIT_SESSION)
            return;
        INIT_SESSION = true;

        if (PlayerPrefs.GetInt(KEY_DONT_SHOW, 0) > 0)
            return;

        // The first-use date is written only when none is stored yet.
        if (System.String.IsNullOrEmpty(PlayerPrefs.GetString(KEY_FIRST_DATE, System.String.Empty)))
            PlayerPrefs.SetString(KEY_FIRST_DATE, System.DateTime.Now.ToString(System.Globalization.CultureInfo.InvariantCulture));

        // Determine time differences
        System.DateTime newDateNow = System.DateTime.Now;
        // Dates are stored as invariant-culture strings. A missing last date falls back to a 1990
        // value, so an unset date counts as long ago.
        System.DateTime firstDate = System.Convert.ToDateTime(PlayerPrefs.GetString(KEY_FIRST_DATE, "01/01/1990 10:10:10"), System.Globalization.CultureInfo.InvariantCulture);
        System.DateTime lastShown = System.Convert.ToDateTime(PlayerPrefs.GetString(KEY_LAST_DATE, "01/01/1990 10:10:10"), System.Globalization.CultureInfo.InvariantCulture);
        System.TimeSpan firstPlayTimeSpan = newDateNow - firstDate;
        System.TimeSpan lastPlayTimeSpan = newDateNow - lastShown;

        // With the defaults, a launch 30 hours after first use passes the 24-hour headstart and
        // opens the popup. Opening it records the time, so the next automatic showing needs more
        // than 72 hours.
        if (!autoPopupEnabled)
            return;

        // first play headstart not met
        if (firstPlayTimeSpan.TotalHours <= popupHeadstart)
            return;

        // interval since last play not met
        if (lastPlayTimeSpan.TotalHours <= popupInterval)
            return;

        OpenRateus();
    }

    private void UpdateThemeColors()
    {
        var uiThemes = gameObject.GetComponentsInChildren<RateusImageThemeColor>(true);
        foreach (var uiTheme in uiThemes)
        {
            uiTheme.UpdateColor(themeColor);
        }
    }

    /// <summary>
    /// Values 0 to 2 count as a low rating; 3, 4 and anything else count as high.
    /// </summary>
    public void OnClick_Star(int value)
    {
        switch (value)
        {
            case 0: OpenLowRated(); break;
            case 1: OpenLowRated(); break;
            case 2: OpenLowRated(); break;
            case 3: OpenHighRated(); break;
            case 4: OpenHighRated(); break;
            default: OpenHighRated(); break;
        }
    }

    public void OpenRateus()
    {
        popup.SetActive(true);
        // Stamping the time here restarts the popupInterval wait, whoever opened the popup.
        PlayerPrefs.SetString(KEY_LAST_DATE, System.DateTime.Now.ToString(System.Globalization.CultureInfo.InvariantCulture));

        if (animator.isActiveAndEnabled)
            animator.SetTrigger(ANIM_TRIGGER_RESET);
    }

    public void CloseRateus()
    {
        if (animator.isActiveAndEnabled)
            animator.SetTrigger(ANIM_TRIGGER_RESET);

        popup.SetActive(false);
    }

    public void OnClick_Rateus()
    {
        // Set before the gate opens, so the popup no longer opens automatically even if the gate
        // is not passed.
        PlayerPrefs.SetInt(KEY_DONT_SHOW, 1);
        pgAction = PG_ACTION.RATEUS;
        ParentalGateController.s_instance.OpenParentalGate(this);
    }

    public void OnClick_SendEmail()
    {
        PlayerPrefs.SetInt(KEY_DONT_SHOW, 1);
        pgAction = PG_ACTION.EMAIL;
        ParentalGateController.s_instance.OpenParentalGate(this);
    }

    private void OpenLowRated()
    {
        animator.SetTrigger(ANIM_TRIGGER_RATE_LOW);
    }

    private void OpenHighRated()
    {
        animator.SetTrigger(ANIM_TRIGGER_RATE_HIGH);
    }

    public void ParentalGateCallback_Correct()
    {
        switch (pgAction)
        {
            case PG_ACTION.EMAIL:
                {
                    // Builds a mailto link with the URL-escaped product name as the subject.
                    string mail = string.Format(SEND_MAIL_FORMAT, email, WWW.EscapeURL(Application.productName));
                    Application.OpenURL(mail);
                }
                break;

            // Any action other than EMAIL opens the androidStore address.
            default:
                Application.OpenURL(androidStore);
                break;
        }
        CloseRateus();
    }
}
