/*
 * Runs a tap-to-kill popup: Awake hooks every UITouchScale under BugContainer to OnBugClick, which
 * chains tweens and then destroys the bug. When the container is empty, completion shows a block
 * layer, plays a particle and sound, and closes after one second. The _isFinished flag makes
 * OnClose notify the level's game view only after a full clear.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine.UI;
public class KillMouthBugPopupController : BasePopUp {
    [Space(10)]
    public RectTransform handClickTip;
    public RectTransform handUITip;
    public ParticleSystem doneParticle;

    Transform bugContainer;
    bool _isFinished = false;
    void Awake(){
        bugContainer = transform.Find("Container/Content/BugContainer");
        UITouchScale[] touches = bugContainer.GetComponentsInChildren<UITouchScale>();
        for (int i = 0; i < touches.Length; i++)
        {
            // Copied into a local each iteration so every closure acts on its own bug.
            UITouchScale touch = touches[i];
            touch.onTouchClick.AddListener(delegate {
                OnBugClick(touch);
            });
        }
    }
    void OnBugClick(UITouchScale touch){
        handClickTip.gameObject.SetActive(false);
        // Disabling the component blocks a second tap from restarting the tween chain on the same
        // bug.
        touch.enabled = false;
        touch.transform.DOScale(Vector3.one * 1.2f,0.2f).OnComplete(delegate {
            touch.transform.DOShakePosition(0.2f,new Vector3(50,10,0)).OnComplete(delegate {
                touch.transform.DOLocalRotate(new Vector3(0,0,720),0.5f).SetRelative(true);
                touch.transform.DOScale(new Vector3(0,0,0),0.5f).OnComplete(delegate {
                    // DestroyImmediate removes the child at once, so childCount has already
                    // dropped when CheckIfGameFinish runs; a deferred Destroy would still count
                    // the last bug.
                    DestroyImmediate(touch.gameObject);
                    CheckIfGameFinish();
                });
                // The integer Range excludes its max, so soundIndex is 1 or 2.
                int soundIndex = UnityEngine.Random.Range(1, 3);
                string audio = "kill" + soundIndex;
                AudioManager.Instance.PlaySoundEffect(audio);
            });
            
        });
    }
    void CheckIfGameFinish(){
        if(bugContainer.childCount == 0){
            BlockLayer.Show("BlockLayer2");
            OnComplete();
        }
    }

    void OnComplete(){
        _isFinished = true;
        doneParticle.Play();
        AudioManager.Instance.PlaySoundEffect("UI/shiny");
        StartCoroutine(OnFinished());
    }
    IEnumerator OnFinished(){
        yield return new WaitForSeconds(1.0f);
        Close();
        BlockLayer.Remove(0);
    }
    protected override void OnUnlockContents ()
    {

    }
    protected override IEnumerator Start ()
    {
        checkViewLoaded = Level4.LevelPageManager.Instance.gameViewController;
        return base.Start ();
    }
    protected override void OnStart ()
    {
        base.OnStart ();

    }
    protected override void OnShow ()
    {
        base.OnShow ();
        handClickTip.gameObject.SetActive(true);
    }
    protected override void OnClose ()
    {
        base.OnClose ();
        if(_isFinished){
            Level4.LevelPageManager.Instance.gameViewController.SendMessage("OnKillMouseBugDone");
        }
    }
}
