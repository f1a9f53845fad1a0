/*
 * Shows one shared modal panel for messages, yes/no prompts, an account-sync prompt and a wait
 * spinner, plus short toasts. Static entry points create the panel lazily from a prefab resource,
 * keep it across scene loads and parent it under the object named "Canvas". Each show call stores
 * an optional callback, then set_buttons_by_msg_type picks the visible buttons and parts, and the
 * text is filled in. The OK/Yes button runs the callback once and hides the panel, while No/close
 * and the back key hide it without running it.
 */
using UnityEngine;
using UnityEngine.UI;

public class SystemMsg : CtrUiPan {
    //--------------------- editor --------------------
    [SerializeField] AudioClip  snd_btnClick    = null;
    [SerializeField] Text       lb_msg_         = null;
    [SerializeField] Text       lb_title_       = null;
    [SerializeField] GameObject btn_ok_         = null;
    [SerializeField] GameObject btn_yes_        = null;
    [SerializeField] GameObject btn_no_         = null;
    [SerializeField] GameObject btn_sync_account_ = null;
    [SerializeField] GameObject btn_close_      = null;
    [SerializeField] Button     blank_area_     = null;
    [SerializeField] GameObject loading_img_    = null;
    [SerializeField] GameObject title_          = null;
    [SerializeField] GameObject box_            = null;
    [SerializeField] ToastMsg   toast_msg_      = null;

    /// <summary>
    /// Transform of "Canvas", used as parent for the panel and for every toast clone.
    /// </summary>
    private Transform   canvas_node_ = null;
    /// <summary>
    /// Prefab's local position, saved before reparenting and restored after it, because SetParent
    /// keeps the world position and would move the panel off its set offset.
    /// </summary>
    private Vector3     ui_pos_      = Vector3.zero;

    /// <summary>
    /// Set by each show_msg overload and run only by on_btn_yes_or_ok_click, then cleared; the back
    /// key clears it without running it.
    /// </summary>
    System.Action callback_ = null;

    //------------------ static ------------------
    public static SystemMsg inst_ = null;
    public static void create_instnace()
    {
        // The prefab's root must carry a SystemMsg component, and init must run before any show
        // call uses the fields.
        GameObject inst_obj = Instantiate(Resources.Load("prefab/out_ui/system_msg") as GameObject);
        DontDestroyOnLoad(inst_obj);
        inst_ = inst_obj.GetComponent<SystemMsg>();
        inst_.init();
    }
    public static void release_instance()
    {
        if(null != inst_)
        {
            Destroy(inst_.gameObject);
            inst_ = null;
        }
    }

    //------------------ member ------------------
    void init()
    {
        ui_pos_ = transform.localPosition;

        // The toast template stays hidden and only serves as the source that toast_msg clones.
        toast_msg_.gameObject.SetActive(false);

        // An active object named "Canvas" must exist when the instance is created, or .transform
        // throws.
        canvas_node_ = GameObject.Find("Canvas").transform;
        transform.SetParent(canvas_node_);
        transform.localPosition = ui_pos_;
        transform.localScale = Vector3.one;
        set_active(false);
    }

    public static void show_msg(int _localize_id, System.Action _callback = null)
    {
        // Defaults to a single OK button.
        show_msg( _localize_id, MsgTy.kOK, _callback);
    }

    public static void show_msg(int _localize_id, MsgTy _msg_ty ,System.Action _callback = null)
    {
        string user_sys = JsonTableMgr.inst_.get_localize_str(_localize_id, SystemLanguage.Unknown);
        show_msg(user_sys, _msg_ty, _callback);
    }

    public static void net_error(string _code, MsgTy _msg_ty = MsgTy.kOK,System.Action _callback = null)
    {
        // int.Parse throws on a non-numeric code: "404" gives 404, but "abc" raises
        // FormatException before anything is shown.
        int eid = int.Parse(_code);

        string user_sys = NetErrorCode.GetSysMsgByErrorCode(eid);
        show_msg(user_sys, _msg_ty, _callback);
    }

    /// <summary>
    /// Keeps callback_ as it is; hiding returns early because the next show call configures the
    /// panel again.
    /// </summary>
    public static void show_wait_msg(bool _bshow)
    {
        if(null == inst_)
        {
            create_instnace();
        }

        // show or hide
        inst_.set_active(_bshow);

        if(!_bshow)
        {
            return;
        }

        inst_.set_buttons_by_msg_type(MsgTy.kWait);
    }

    public static void show_msg(string _str_msg, MsgTy _msg_ty, System.Action _callback = null)
    {
        if(null == inst_)
        {
            create_instnace();
        }

        // Replaces any callback still pending from an earlier message, so only the latest one can
        // run.
        inst_.callback_ = _callback;

        // hide title
        inst_.lb_title_.gameObject.SetActive(false);


        // Buttons are set before the text because kWait clears lb_msg_; in this order the new text
        // survives.
        inst_.set_buttons_by_msg_type(_msg_ty);

        inst_.lb_msg_.text = _str_msg;
        inst_.set_active(true);
    }

    public static void show_msg(string _str_msg, string _str_title, MsgTy _msg_ty, System.Action _callback = null) {
        if (null == inst_) {
            create_instnace();
        }

        inst_.lb_title_.gameObject.SetActive(true);
        inst_.callback_ = _callback;
        inst_.lb_title_.gameObject.SetActive(true);
        inst_.lb_title_.text = _str_title;

        // Here the text is set before the buttons, so with kWait the message is blanked and the
        // title hidden again.
        inst_.lb_msg_.text = _str_msg;

        inst_.set_buttons_by_msg_type(_msg_ty);

        inst_.set_active(true);
    }

    public static void toast_msg(int _local_id) {
        if (null == inst_) {
            create_instnace();
        }

        // Ensures the instance exists before the lookup, since the toast needs its template and
        // canvas.
        string str_msg = JsonTableMgr.inst_.get_localize_str(_local_id, SystemLanguage.Unknown);
        toast_msg(str_msg);
    }

    public static void toast_msg(string _str_msg) {
        if(null == inst_) {
            create_instnace();
        }

        // Each call clones a new toast under the canvas, so several toasts can exist at once.
        var toast_msg = Instantiate(inst_.toast_msg_, inst_.canvas_node_);
        toast_msg.set_data(_str_msg);
    }

    public static void close_msg()
    {
        if (null == inst_) {
            return;
        }

        inst_.set_active(false);
    }

    public void on_btn_yes_or_ok_click()
    {
        AudioMgr.Instance.PlaySFX(snd_btnClick);

        if(null != callback_)
        {
            callback_();
            // Cleared after the call, so a later click does not run the same callback again.
            callback_ = null;
        }

        set_active(false);
    }

    public void on_btn_no_or_close_click()
    {
        AudioMgr.Instance.PlaySFX(snd_btnClick);

        // Hides the panel without running callback_.
        set_active(false);
    }

    void set_active(bool _active)
    {
        gameObject.SetActive(_active);
    }

    void set_buttons_by_msg_type(MsgTy _msg_ty)
    {
        // The blank area stays active for every type; only its Button component is switched, and
        // it is disabled for kWait. A MsgTy without a case keeps the previous element states.
        blank_area_.gameObject.SetActive(true);

        switch(_msg_ty)
        {
            case MsgTy.kOK:
            {
                btn_ok_.SetActive(true);
                btn_yes_.SetActive(false);
                btn_no_.SetActive(false);
                btn_close_.SetActive(false);
                btn_sync_account_.SetActive(false);
                blank_area_.enabled = true;

                loading_img_.SetActive(false);
                title_.SetActive(true);
                box_.SetActive(true);
            }
            break;

            case MsgTy.kYesNo:
            {
                btn_ok_.SetActive(false);
                btn_yes_.SetActive(true);
                btn_no_.SetActive(true);
                btn_close_.SetActive(true);
                btn_sync_account_.SetActive(false);
                blank_area_.enabled = true;

                loading_img_.SetActive(false);
                title_.SetActive(true);
                box_.SetActive(true);
            }
            break;

            case MsgTy.kSyncAccount:
            {
                btn_ok_.SetActive(false);
                btn_yes_.SetActive(false);
                btn_no_.SetActive(false);
                btn_close_.SetActive(false);
                btn_sync_account_.SetActive(true);
                blank_area_.enabled = true;

                loading_img_.SetActive(false);
                title_.SetActive(true);
                box_.SetActive(true);
            }
            break;

            case MsgTy.kWait:
            {
                btn_ok_.SetActive(false);
                btn_yes_.SetActive(false);
                btn_no_.SetActive(false);
                btn_close_.SetActive(false);
                btn_sync_account_.SetActive(false);
                // Wait mode shows only the spinner: no buttons, no box or title, an empty message
                // and a non-clickable backdrop.
                blank_area_.enabled = false;

                loading_img_.SetActive(true);
                title_.SetActive(false);
                box_.SetActive(false);
                lb_msg_.text = string.Empty;
                lb_title_.gameObject.SetActive(false);
            }
            break;
        }
    }

	/// <summary>
	/// Returns false while not started or hidden. While the spinner is showing, it returns true
	/// without closing, so the back key cannot dismiss a wait. Otherwise it behaves like No, but
	/// also drops the callback.
	/// </summary>
	public override bool CheckBackKey() 
	{
		if(isStart == false)
			return false;

		if(gameObject.activeSelf == false)
			return false;
		
		if(loading_img_.activeSelf)
			return true;
		
		AudioMgr.Instance.PlaySFX(snd_btnClick);
		callback_ = null;
		gameObject.SetActive(false);
		
		return true;
	}

}
