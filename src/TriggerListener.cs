/*
 * Runs UnityEvent callbacks when 2D triggers on this object touch one of a set of listened
 * colliders, which are given in the inspector or added at run time. Each enter, stay and exit
 * event fires both a parameterless callback and one that receives the other GameObject and this
 * GameObject. With triggerOnce set, the enter callbacks fire only once per listened collider,
 * tracked in triggerStatus, while stay and exit are not limited.
 */
using UnityEngine;
using UnityEngine.Events;
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Concrete non-generic subclasses so that Unity can serialize these events and show them in the
/// inspector.
/// </summary>
[Serializable]
public class UnityEventExt1 : UnityEvent<GameObject>{}

[Serializable]
public class UnityEventExt2 : UnityEvent<GameObject, GameObject>{}

public class TriggerListener : MonoBehaviour
{
    // warning code, unity 5.x later warning !!
    #pragma warning disable 0618

    [Serializable]
    public class TriggerListenerCallBackO2
    {
        public UnityEventExt2 onTriggerEnter2D = new UnityEventExt2();
        public UnityEventExt2 onTriggerStay2D = new UnityEventExt2();
        public UnityEventExt2 onTriggerExit2D = new UnityEventExt2();
    }

    [Serializable]
    public class TriggerListenerCallBack
    {
        public UnityEvent onTriggerEnter2D = new UnityEvent();
        public UnityEvent onTriggerStay2D = new UnityEvent();
        public UnityEvent onTriggerExit2D = new UnityEvent();
    }

    public bool triggerOnce;

    /// <summary>
    /// The working list of listened colliders. addCollider may create it before Start, and Start
    /// merges it with the inspector array.
    /// </summary>
    private List<Collider2D> m_targetListenColliders;

    [SerializeField]
    public Collider2D[] targetListenColliders = new Collider2D[0];

    public TriggerListenerCallBackO2 callBack2O = new TriggerListenerCallBackO2();
    public TriggerListenerCallBack callBack = new TriggerListenerCallBack();

    private Dictionary<Collider2D, bool> triggerStatus = new Dictionary<Collider2D, bool>();

    void Start()
    {
        // Union drops duplicates between the inspector array and colliders already added, and
        // Start resets each once-status to false.
        m_targetListenColliders = targetListenColliders.Union(m_targetListenColliders ?? new List<Collider2D>()).ToList<Collider2D>();
        if (triggerOnce)
        {
            foreach(var li in m_targetListenColliders){
                triggerStatus[li] = false;
            }
        }
    }

    public void addCollider(Collider2D col){
        if(m_targetListenColliders == null){
            m_targetListenColliders = new List<Collider2D>();
        }
        m_targetListenColliders.Add(col);
        if (triggerOnce)
        {
            // Dictionary.Add throws if the collider already has a status entry, for example when
            // the same collider is added twice while triggerOnce is set.
            triggerStatus.Add(col, false);
        }
    }

    void OnTriggerEnter2D(Collider2D collider)
    {
        Debug.Log("OnTriggerEnter2D");
        for (var i = 0; i < m_targetListenColliders.Count; ++i)
        {
            Collider2D targetListener = m_targetListenColliders[i];

            // Matching compares GameObjects, so a hit from any collider on the same GameObject as
            // a listened collider counts.
            if (targetListener.gameObject == collider.gameObject)
            {
                Debug.Log("OnTriggerEnter2D " + collider.name);

                bool st = false;

                // A missing entry leaves st false, which counts as not yet triggered.
                triggerStatus.TryGetValue(targetListener, out st);

                if(triggerOnce){
                    if(!st){
                        callBack.onTriggerEnter2D.Invoke();
                        callBack2O.onTriggerEnter2D.Invoke(collider.gameObject, this.gameObject);
                        triggerStatus[targetListener] = true;
                    }
                }else{ 
                    callBack.onTriggerEnter2D.Invoke();
                    callBack2O.onTriggerEnter2D.Invoke(collider.gameObject, gameObject);
                }
            }
        }
    }

    void OnTriggerStay2D(Collider2D collider)
    {
        for (var i = 0; i < m_targetListenColliders.Count; ++i)
        {
            Collider2D targetListener = m_targetListenColliders[i];

            if (targetListener.gameObject == collider.gameObject)
            {
                Debug.Log("OnTriggerStay2D " + collider.name);
                callBack.onTriggerStay2D.Invoke();
                callBack2O.onTriggerStay2D.Invoke(collider.gameObject, gameObject);
            }
        }
    }
    void OnTriggerExit2D(Collider2D collider)
    {
        for (var i = 0; i < m_targetListenColliders.Count; ++i)
        {
            Collider2D targetListener = m_targetListenColliders[i];

            if (targetListener.gameObject == collider.gameObject)
            {
                Debug.Log("OnTriggerExit2D " + collider.name);
                callBack.onTriggerExit2D.Invoke();
                callBack2O.onTriggerExit2D.Invoke(collider.gameObject, gameObject);
            }
        }
    }

    /// <summary>
    /// Dropping the status entry means a collider that is added again can fire its once-only enter
    /// callbacks again.
    /// </summary>
    public void removeListenCollider(Collider2D collider)
    {
        m_targetListenColliders.Remove(collider);
        triggerStatus.Remove(collider);
    }

    // warning code, unity 5.x later warning !!
    #pragma warning restore 0618
}
