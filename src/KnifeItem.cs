using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One knife: waits loaded under the plate, flies up on "continueFly", sticks in the plate or
/// strikes a knife already there. Hits are judged by the plate's rotation at landing.
/// </summary>
public class KnifeItem : MonoBehaviour
{
    public enum eState
    {
        eState_Static,
        eState_Fly,
        eState_OnPlate,
        eState_Drop,
    }

    public float mSpeed = 3000;
    public float mLandDist = 230;
    public float mHitAngle = 12;

    private static List<KnifeItem> mOnPlate = new List<KnifeItem>();
    private eState mState;
    private GameObject mTarget;
    private bool mIsCollision = false;
    private float mLandAngle;

    public void Init(eState state, int remain)
    {
        mState = state;
    }

    public void SetTargetInfo(GameObject plate)
    {
        mTarget = plate;
    }

    private void OnEnable()
    {
        EventKit.Subscribe("continueFly", OnContinueFly);
    }

    private void OnDisable()
    {
        EventKit.Unsubscribe("continueFly", OnContinueFly);
    }

    private void OnDestroy()
    {
        mOnPlate.Remove(this);
    }

    private void OnContinueFly()
    {
        if (mState == eState.eState_Static)
        {
            mState = eState.eState_Fly;
        }
    }

    /// <summary>
    /// Called by Game each tick while playing: moves a flying knife and judges its landing.
    /// </summary>
    public void CheckIsCollisionPlate()
    {
        if (mState != eState.eState_Fly || mIsCollision)
        {
            return;
        }
        Vector3 pos = transform.localPosition;
        float landY = mTarget.transform.localPosition.y - mLandDist;
        pos.y = Mathf.Min(pos.y + mSpeed * Time.deltaTime, landY);
        transform.localPosition = pos;
        if (pos.y < landY)
        {
            return;
        }

        mLandAngle = mTarget.transform.localEulerAngles.z;
        foreach (KnifeItem other in mOnPlate)
        {
            if (other != null && Mathf.Abs(Mathf.DeltaAngle(mLandAngle, other.mLandAngle)) < mHitAngle)
            {
                EventKit.Broadcast("OnTriggerCollision", gameObject);
                return;
            }
        }
        mIsCollision = true;
    }

    public bool GetIsCollision()
    {
        return mIsCollision;
    }

    public void MoveToPlate()
    {
        mState = eState.eState_OnPlate;
        mIsCollision = false;
        mOnPlate.Add(this);
    }

    public void DoCollision()
    {
        mState = eState.eState_Drop;
    }

    private void Update()
    {
        if (mState == eState.eState_OnPlate)
        {
            // The parent (ItemOnPlate) sits at the plate's centre, so the knife circles it.
            float angle = mTarget.transform.localEulerAngles.z - mLandAngle;
            float rad = (angle - 90) * Mathf.Deg2Rad;
            transform.localPosition = new Vector3(Mathf.Cos(rad), Mathf.Sin(rad), 0) * mLandDist;
            transform.localEulerAngles = new Vector3(0, 0, angle);
        }
        else if (mState == eState.eState_Drop)
        {
            transform.localPosition += new Vector3(0, -1500 * Time.deltaTime, 0);
            transform.localEulerAngles += new Vector3(0, 0, 720 * Time.deltaTime);
        }
    }
}
