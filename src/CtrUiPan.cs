/*
 * Base for UI panels: Start sets isStart and calls InitView, and each later OnEnable calls it
 * again, so subclasses refresh whenever they are reshown.
 */
using UnityEngine;

#region 인터페이스
public abstract class CtrUiPan : MonoBehaviour
{
	protected bool isStart = false;

	protected virtual void OnEnable()
	{
		if (isStart == true)
			InitView();
	}

	protected virtual void Start()
	{
		isStart = true;
		InitView ();
	}

	// Set Pan's Position In Popup_Panel
	public virtual void load_popup_ui(Transform _parent)
	{

	}

	public virtual void InitView()
	{

	}

	public virtual bool CheckBackKey()
	{
		return false;
	}
}
#endregion
