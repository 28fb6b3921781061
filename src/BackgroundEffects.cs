/*
 * Runs the animated extras of two backgrounds. On background "4" it shows the fish and a bubble
 * particle system, and starts one FishEffects coroutine per idle fish. Each coroutine swims its
 * fish from side to side at random intervals, and lets it pause while a click nudge runs or while
 * it carries a gift bubble. On the "girl" background, a click inside a fixed rectangle flashes
 * background_6 on and off through FixedUpdate and spawns a "wow" sprite. Start sets the static
 * bgEffects, copies fishList into stayFishList and applies the current theme's background.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BackgroundEffects : MonoBehaviour
{
    public ParticleSystem SeaButtle;
    public GameObject ClickButtlePrefab;
    public GameObject giftImage;
    public GameObject giftBubble;
    public GameObject giftFish;
    public int fishClickCount;

    private bool isChangingOrder;
    //Fish
    [Header("Fish")]
    public List<GameObject> fishList = new List<GameObject>();
    /// <summary>
    /// Fish with no running FishEffects loop. PlaySeaEffects starts loops only for these and then
    /// clears the list, and a fish is added back when its loop ends, so a fish never gets two loops
    /// at once.
    /// </summary>
    public List<GameObject> stayFishList = new List<GameObject>();
    /// <summary>
    /// Fish that are in a click nudge. FishEffects waits until its fish leaves this list before it
    /// plans the next swim.
    /// </summary>
    private List<GameObject> clickFishList = new List<GameObject>();
    /// <summary>
    /// The latest swim target of each fish, so that a click nudge can send the fish back toward
    /// where it was heading.
    /// </summary>
    private Dictionary<GameObject,Vector3> fishPosDic = new Dictionary<GameObject, Vector3>();

    /// <summary>
    /// Set when a bubble is attached and cleared by HideFishGift. The gift fish waits at its
    /// delivery point while this is true.
    /// </summary>
    private bool isGiftFishShowing;
    /// <summary>
    /// A pending ShowFishGift request. The next fish whose sorting order is swapped receives the
    /// bubble.
    /// </summary>
    private bool shouldShowGiftFish;
    private bool giftFishIsMove;

    /// <summary>
    /// Empty means no effect has been applied yet, so there is nothing to close.
    /// </summary>
    private string CurrentBackgroundEffectId = string.Empty;
    private int times;
    /// <summary>
    /// One parked sorting order that rotates among the fish. Example: a fish at -5 takes the parked
    /// -9 and -5 becomes parked, so the next swapped fish at -7 gets -5.
    /// </summary>
    private int idleOrder = -9;
    private int replaceOrder = -9;

    //Girl
    [Header("Girl")]
    public GameObject background_6;
    public GameObject wowPrefab;
    public int assClickCount;
    private bool isBGShake;
    private float shakeTime;
    private int shakeCount;

    public static BackgroundEffects bgEffects;

    private void Start()
    {
        bgEffects = this;

        for (int i = 0;i<fishList.Count;i++)
        {
            stayFishList.Add(fishList[i]);
        }
        Init(ThemeManager.manager.GetBackgroundId());
    }

    private void FixedUpdate()
    {
        // In FixedUpdate, Time.deltaTime is the fixed step. Each time more than 0.05 s has built
        // up, background_6 toggles. After shakeCount toggles it is forced hidden.
        if (isBGShake)
        {
            shakeTime += Time.deltaTime;
            if (shakeTime > 0.05f)
            {
                shakeTime = 0;
                Shake();
                shakeCount--;
                if (shakeCount == 0)
                {
                    isBGShake = false;
                    background_6.SetActive(false);
                }
            }
        }
    }

    /// <summary>
    /// Same as PlayEffects, but it does not call Magic. Start uses it for the first background.
    /// </summary>
    private void Init(string backgroundId)
    {
        if (CurrentBackgroundEffectId == backgroundId)
        {
            return;
        }

        if (CurrentBackgroundEffectId != string.Empty)
        {
            CloseEffects(CurrentBackgroundEffectId);
        }

        if (backgroundId == "4")
        {
            PlaySeaEffects();
        }

        CurrentBackgroundEffectId = backgroundId;
    }

    public void PlayEffects(string backgroundId)
    {
        if (CurrentBackgroundEffectId == backgroundId)
        {
            return;
        }

        if (CurrentBackgroundEffectId != string.Empty)
        {
            CloseEffects(CurrentBackgroundEffectId);
        }

        if (backgroundId == "4")
        {
            PlaySeaEffects();
        }

        CurrentBackgroundEffectId = backgroundId;
        Magic.magic.SwitchBgAndShowFlotingVideoButton();


    }

    public void CloseEffects(string backgroundId)
    {

        // Only background "4" has anything to close. A deactivated fish ends its FishEffects loop
        // at its next check and returns to stayFishList.
        if (backgroundId == "4")
        {
            for (int i = 0; i < fishList.Count; i++)
            {
                fishList[i].SetActive(false);
            }
            SeaButtle.Stop();
            SeaButtle.gameObject.SetActive(false);
            for(int i = 0; i<fishList.Count; i++)
            {
            }
        }
    }

    private void PlaySeaEffects()
    {
        for (int i = 0;i<fishList.Count;i++)
        {
            fishList[i].SetActive(true);
        }
        SeaButtle.gameObject.SetActive(true);
        SeaButtle.Play();

        // A fish whose old loop is still waiting is not in stayFishList, so that loop just goes on
        // once the fish is active again.
        for(int i = 0; i<fishList.Count; i++)
        {
            if (stayFishList.Contains(fishList[i]))
            {
                StartCoroutine("FishEffects",fishList[i]);
            }
        }
        stayFishList.Clear();
    }

    private void SetFishPos(GameObject fish, Vector3 pos)
    {
        if (fishPosDic.ContainsKey(fish))
        {
            fishPosDic[fish] = pos;
        }
        else
        {
            fishPosDic.Add(fish,pos);
        }

    }

    private Vector3 GetFishPos(GameObject fish)
    {
        // When no target is recorded yet, the fish's current local position is used.
        return fishPosDic.ContainsKey(fish) ? fishPosDic[fish] : fish.transform.localPosition;
    }

    private IEnumerator FishEffects(GameObject fish)
    {
        // A random 1–12 s start delay staggers the fish.
        yield return new WaitForSeconds(Random.Range(1f, 12f));
        while (fish.activeSelf)
        { 
            if(giftFish != null && giftBubble!=null && giftFish ==fish && giftFishIsMove)
            {
                yield return new WaitUntil(()=>!giftFishIsMove);
            }

            // waitTime is 40–100 s, and half of it is the length of one crossing.
            float waitTime = Random.Range(40f, 100f);
            Vector3 nextpos = GetNextPos(fish);

            SetFishPos(fish, nextpos);

            ChangeOrder(fish);

            if (giftFish != null && giftBubble != null && giftFish == fish)
            {
                if (!giftFishIsMove)
                {
                    giftFishIsMove = true;
                    Vector3 regularNextPos = nextpos;
                    nextpos = GetGiftFishNextPos(fish);
                    // Flipping the x scale mirrors the sprite to face the new direction. y and z
                    // are reset to 1.
                    fish.transform.localScale = new Vector3(fish.transform.localScale.x * -1, 1, 1);
                    // The gift fish goes first to a fixed delivery point and waits there until the
                    // gift is hidden. After 1 s it goes on to its regular target, then waits a
                    // further 1–3 s. continue skips the click wait.
                    fish.transform.DOLocalMove(nextpos, GetGiftDeliveryTime(fish.transform.localPosition, nextpos, waitTime/2f));
                    yield return new WaitWhile(() => isGiftFishShowing==true);
                    yield return new WaitForSeconds(1f);
                    giftFishIsMove = false;
                    fish.transform.DOLocalMove(regularNextPos, waitTime / 2f);
                    yield return new WaitForSeconds(waitTime/2f + Random.Range(1f, 3f));
                }
                continue;
            }
            else
            {
                fish.transform.localScale = new Vector3(fish.transform.localScale.x * -1, 1, 1);
                // 10% of the time the fish detours to a low wait point. Each leg takes a quarter
                // of waitTime, so the total still matches the half-waitTime wait below.
                if (ShouldStay())
                {

                    fish.transform.DOLocalMove(GetWaitPos(), waitTime / 4).SetEase(Ease.OutQuad).OnComplete(()=>fish.transform.DOLocalMove(nextpos, waitTime / 4).SetEase(Ease.InQuad));
                }
                else
                {

                    fish.transform.DOLocalMove(nextpos, waitTime / 2);
                }
                yield return new WaitForSeconds(waitTime / 2f);
            }

            yield return new WaitWhile(() => clickFishList.Contains(fish));

        }
        // Reached only once the fish is inactive, so a later PlaySeaEffects can restart it.
        stayFishList.Add(fish);
    }

    private Vector3 GetWaitPos()
    {
        float xPos = Random.Range(-4f, 4f);
        float yPos = Random.Range(-3f, -7f);
        return new Vector3(xPos, yPos, 0);
    }

    /// <summary>
    /// Sends the fish to the opposite side of x = 0, about 9–11 units out, at a random height.
    /// </summary>
    private Vector3 GetNextPos(GameObject fish)
    {
        float xPos = fish.transform.localPosition.x;
        if(xPos > 0)
        {
            xPos = Random.Range(-9f, -11f);
        }
        else
        {
            xPos = Random.Range(9f, 11f);
        }
        float yPos = Random.Range(-6f, 1f);
        
        return new Vector3(xPos, yPos, 0);
    }
    private Vector3 GetGiftFishNextPos(GameObject fish)
    {
        float xPos = fish.transform.localPosition.x;
        if (xPos > 0)
        {
            xPos = -4.11f;
        }
        else
        {
            xPos = -4.11f;
        }
        float yPos = -6.24f;

        return new Vector3(xPos, yPos, 0);
    }
    private float GetGiftDeliveryTime(Vector3 fishpos,Vector3 nextPos,float time)
    {
        // Duration scales with distance. Example: distance 8 and time 40 gives 8 * 40 / 16 = 20 s.
        float waittime = Vector3.Distance(fishpos, nextPos) *time/16 ;
        return waittime;
    }


    private bool ShouldStay()
    {
        return Random.Range(0f, 10f) < 1;
    }

 
    private void ChangeOrder(GameObject fish)
    {

        // ShouldChangeOrder runs first, so its counter advances even when the swap is skipped. The
        // gift fish is never reordered.
        if (ShouldChangeOrder() && !isChangingOrder)
        {
            if (giftFish != null && giftFish == fish)
            {
                return;
            }
            isChangingOrder = true;
            SpriteRenderer fishRender = fish.GetComponent<SpriteRenderer>();
            replaceOrder = idleOrder;
            idleOrder = fishRender.sortingOrder;
            fishRender.sortingOrder = replaceOrder;
            if (shouldShowGiftFish)
            {
                shouldShowGiftFish = false;
                isGiftFishShowing = true;
                // The bubble sits half the fish's height plus 1 above it and shares the fish's new
                // sorting order, so it draws with the fish.
                giftBubble = Instantiate(giftImage, fish.transform);
                giftBubble.transform.localPosition = new Vector3(0, fish.GetComponent<RectTransform>().sizeDelta.y / 2 + 1, 0);
                giftBubble.GetComponent<SpriteRenderer>().sortingOrder = fishRender.sortingOrder;
                giftBubble.transform.Find("Light").GetComponent<SpriteRenderer>().sortingOrder = fishRender.sortingOrder;
                giftFish = fish;
            }
            isChangingOrder = false;
        }
    }

    private bool ShouldChangeOrder()
    {
        // Returns true on every fourth call (times reaches 4, then resets), or at once while a
        // gift is pending.
        times++;
        if (times >3 ||shouldShowGiftFish)
        {
            times = 0;
            return true;
        }
        return false;
    }


    public bool FishClick(Vector3 pos)
    {
        bool isClickFish = false;
        // An inactive first fish means the sea effects are off, so no click can hit.
        if (!fishList[0].activeSelf)
        {
            return isClickFish;
        }

        // A hit test against each fish's half sizeDelta around its position. The gift fish is
        // skipped, and overlapping fish can all be hit by one click.
        for(int i = 0;i<fishList.Count;i++)
        {
            if (giftFish != fishList[i])
            {
                RectTransform fishRect = fishList[i].transform as RectTransform;

                Vector3 fishPos = fishRect.position;
                float leftSide = fishPos.x - fishRect.sizeDelta.x / 2;
                float rightSide = fishPos.x + fishRect.sizeDelta.x / 2;
                float upSide = fishPos.y + fishRect.sizeDelta.y / 2;
                float downSide = fishPos.y - fishRect.sizeDelta.y / 2;
                if (pos.x > leftSide && pos.x < rightSide)
                {
                    if (pos.y < upSide && pos.y > downSide)
                    {
                        FishClickEffects(fishList[i]);
                        isClickFish = true;
                    }
                }
            }
        }
        return isClickFish;
    }

    private void FishClickEffects(GameObject fish)
    {
        if (!clickFishList.Contains(fish))
        {
            clickFishList.Add(fish);
        }
 
        // Pauses the fish's current tweens so the nudge takes over. The bubble spawned here is
        // destroyed 4 s later.
        fish.transform.DOPause();
        GameObject clickButtle = Instantiate(ClickButtlePrefab, fish.transform);
        clickButtle.transform.position = fish.transform.position;
        clickButtle.GetComponent<ParticleSystem>().Play();
        StartCoroutine(DestroyButtle(clickButtle));
        fishClickCount++;

        Vector3 pos = GetFishPos(fish);
        // Example: at distance 10, moveTime is 2. The fish moves out to the midpoint in 4 s, then
        // back to its target in 6 s, and only then leaves clickFishList.
        float moveTime = Vector3.Distance(pos, fish.transform.position)/5;
        Vector3 waitPos = new Vector3((pos.x + fish.transform.position.x) / 2, (pos.y + fish.transform.position.y) / 2, fish.transform.position.z);

        fish.transform.DOLocalMove(waitPos, moveTime * 2).SetEase(Ease.OutQuad).OnComplete(() => fish.transform.DOLocalMove(pos, moveTime * 3).SetEase(Ease.InQuad).OnComplete(()=> { clickFishList.Remove(fish); }));

    }

    private IEnumerator DestroyButtle(GameObject clickButtle)
    {
        yield return new WaitForSeconds(4.0f);
        Destroy(clickButtle);
    }

    public void ShowFishGift()
    {
        if (!isGiftFishShowing)
        { 
            // Only queues the request. The bubble appears at the next sorting-order swap in
            // ChangeOrder.
            shouldShowGiftFish = true;
        }
    }

    public void HideFishGift()
    {
        if (isGiftFishShowing)
        {
            if (giftFish != null && giftBubble != null)
            {
                // Cleared before the 0.3 s fade so the waiting gift fish is released at once. The
                // bubble and giftFish are cleared only after the fade.
                isGiftFishShowing = false;
                SpriteRenderer giftBubbleRenderer = giftBubble.GetComponent<SpriteRenderer>();
                giftBubbleRenderer.DOFade(0, 0.3f).OnComplete(()=>{
                    GameObject temp = giftBubble;
                    giftBubble = null;
                    Destroy(temp);
                    giftFish = null;
                });
            }
        }
    }

    public void WhetherShake (Vector3 pos)
    {
        // Ignored while a shake is running. Each accepted click queues four toggles and counts
        // toward assClickCount.
        if(!isBGShake && ThemeManager.manager.GetBackgroundId() == "girl")
        {
            isBGShake = true;
            shakeTime = 0;
            shakeCount = 4;
            ShowWow(pos);
            assClickCount++;
        }
    }

    private void Shake()
    {
        if (background_6.activeSelf)
        {
            background_6.SetActive(false);
        }
        else
        {
            background_6.SetActive(true);
        }
    }

    public void ShowWow(Vector3 pos)
    {
        GameObject wow = Instantiate(wowPrefab);
        wow.transform.position = new Vector3(pos.x, pos.y, 0);
        // A random tilt between -60 and 40 degrees. The sprite scales to 1 over 1 s, then destroys
        // itself.
        wow.transform.Rotate(0,0,Random.Range(40f,-60f));
        wow.transform.DOScale(new Vector3(1, 1, 1), 1).OnComplete(() => Destroy(wow));
    }

    public void WhetherCanShake(Vector3 pos)
    {
        // Only clicks strictly inside x (-3.6, 2.8) and y (-5.8, 0) can start a shake.
        if(pos.x >-3.6f && pos.x<2.8f)
        {
            if(pos.y > -5.8f && pos.y <0)
            {
                WhetherShake(pos);
            }
        }
    }
}
