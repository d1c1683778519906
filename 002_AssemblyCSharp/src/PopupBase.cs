/*
 * Base for popups that switch between shown and closed, with subclasses supplying the OnShow and
 * OnClose coroutines and optional hooks. Show and Close each cancel an opposite transition still
 * in progress and call the matching interrupted hook. A non-animated close deactivates the object
 * at once, while an animated one waits until OnClose finishes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PopupBase : MonoBehaviour {
	bool _shown = false;
    bool animatingClose = false;
    bool animatingShow = false;

    public bool startClosed = false;

	// Use this for initialization
	void Awake () {
		Initialize();
	}

	public virtual void Initialize(){
		if(startClosed){
			// BeforeShow runs here as well as at the next Show.
			_shown = true; //trick so animation ans shit can play out corectly
			Close(false);
			BeforeShow();
			return;
		} else {
			_shown = false;
			Show(false);
		}
	}

	public void Show(bool animated){
		if(!_shown){
            gameObject.SetActive(true);

            if (animatingClose)
            {
                // Stopping CloseCR also cancels its deferred deactivation, and OnCloseInterrupted
                // is called in place of BeforeShow in this case.
                StopAllCoroutines();
                animatingClose = false;
                OnCloseInterrupted();
            }
            else
            {
                BeforeShow();
            }


			StartCoroutine(ShowCR(animated));
		}
	}
	
	public void Close(bool animated){
		if(_shown){
			if (animatingShow)
			{
				StopAllCoroutines();
			    animatingShow = false;
                OnShowInterrupted();
			}
		    StartCoroutine(CloseCR(animated));
            if (!animated)
            {
                gameObject.SetActive(false);
                // Deactivating the object stops CloseCR before it can clear this flag itself, so
                // it is reset here.
                animatingClose = false;
            }
        }
	}

    public IEnumerator ShowCR(bool animated){
        _shown = true;
        animatingShow = true;
        yield return StartCoroutine(OnShow(animated));
        animatingShow = false;
    }

    public virtual void OnShowInterrupted()
    {
        EZAnimator.StopAnimationsIncludeChildren(gameObject);
    }

    public virtual void OnCloseInterrupted()
    {
        EZAnimator.StopAnimationsIncludeChildren(gameObject);
    }

	public virtual void BeforeShow(){
		
	}

	
	public bool Shown{
		get{
			return _shown;
		}
	}
	
	
	
	public IEnumerator CloseCR(bool animated){
        animatingClose = true;
        _shown = false;
        yield return StartCoroutine(OnClose(animated));
        animatingClose = false;

		if(animated){
			gameObject.SetActive(false);
		}
	}

    public virtual IEnumerator OnShow(bool animated)
    {
        yield return null;
    }

    public virtual IEnumerator OnClose(bool animated)
    {
        yield return null;
    }
}
