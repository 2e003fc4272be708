/*
 * Holds eleven inspector-set AnimationCurve fields and a child ExceptionTran reference, and
 * publishes the component through a static Instance assigned when Awake runs.
 */
using UnityEngine;

public class CurveLibrary : MonoBehaviour
{   
    public AnimationCurve curve01;
    public AnimationCurve curve02;
    public AnimationCurve curve03;
    public AnimationCurve curve04;
    public AnimationCurve curve05;
    public AnimationCurve curve06;
    public AnimationCurve curve07;
    public AnimationCurve curve08;
    public AnimationCurve curve09;
    public AnimationCurve curve10;
    public AnimationCurve curve11;
    public ExceptionTran exceptionTran;
    public static CurveLibrary Instance = null;
    void Awake()
    {
        init();
        exceptionTran = transform.GetComponentInChildren<ExceptionTran>();
    }
    void init()
    {
        // Each awakening component overwrites Instance, so the last one wins, and reads before any
        // Awake see null.
        Instance = this;
    }
}
