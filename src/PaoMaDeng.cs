/*
 * Scrolling marquee: messages from the OnPaoMaDeng event are queued, and one coroutine shows them
 * one at a time. Each message starts at x = 300 and moves left by 300 plus its text width over 5
 * seconds with DOTween, and the object hides itself once the queue is empty. isOnMsg stops a
 * second coroutine from starting while one runs, and OnDisable resets it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using PribeZa.EventSys;

public class PaoMaDeng : MonoBehaviour
{
    public Text mPaoMadengText;
    public Image mParentImage;
    public GameObject mViewNode;

    Queue<string> pmdQueue = new Queue<string>();
    bool isOnMsg = false;

    void Awake()
    {
        EventKit.Subscribe<string>("OnPaoMaDeng", OnNewMSg);
    }

    void OnNewMSg(string msg)
    {
        // Messages of two characters or fewer are not queued, but they can still start the
        // coroutine.
        if (msg.Length > 2)
        {
            // The short "</c>" closing tag is widened to the rich-text "</color>".
            var newMsg = msg.Replace("</c>", "</color>");
            pmdQueue.Enqueue(newMsg);
        }
        // While the view node is inactive, the message just waits in the queue until a later
        // message arrives while it is active.
        if (!mViewNode.activeInHierarchy)
        {
            return;
        }
        if (isOnMsg)
        {
            return;
        }
        mPaoMadengText.enabled = true;
        gameObject.SetActive(true);
        StartCoroutine(Marquee());
    }

    void OnDisable()
    {
        isOnMsg = false;
    }

    public IEnumerator Marquee()
    {
        float begin_X = 300.0f;//跑马灯开始位置
        float end_X = 0f;//跑马灯结束位置

        while (pmdQueue.Count > 0)
        {
            mPaoMadengText.enabled = true;
            mParentImage.enabled = false;
            var msg = pmdQueue.Dequeue();
            Vector3 pos = new Vector3(begin_X, 0, mPaoMadengText.rectTransform.localPosition.z);
            mPaoMadengText.rectTransform.localPosition = pos;
            float duration = 5;                                         //跑完的时间
            mPaoMadengText.text = msg;

            float textWidth = mPaoMadengText.preferredWidth;
            // A text 200 wide travels 500 at a speed of 100, so the duration works back out to 5
            // seconds.
            float distance = begin_X - end_X + textWidth;          //总移动的距离
            float speed = distance / duration;                          //移动的速度
                                                                        //循环播放次数
            int loop = 1;
            //移动的时长
            duration = distance / speed;
            isOnMsg = true;

            while ((loop--) > 0)
            {
                //重置到最右边开始
                mPaoMadengText.rectTransform.localPosition = pos;
                //移动
                mPaoMadengText.rectTransform.DOLocalMoveX(begin_X - distance, duration).SetEase(Ease.Linear);

                // The target is begin_X - distance in local X, so the text travels distance.
                yield return new WaitForSeconds(duration);
            }

            // Waits one frame before taking the next message.
            yield return null;
        }
        isOnMsg = false;
        mParentImage.enabled = true;
        mPaoMadengText.enabled = false;
        gameObject.SetActive(false);
    }
    void OnDestroy()
    {
        StopAllCoroutines();
        EventKit.Unsubscribe<string>("OnPaoMaDeng", OnNewMSg);
    }
}
