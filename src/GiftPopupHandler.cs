/*
 * Runs the promotional gift popup for a PromotionPlanner Plan. Entry shows the first item's first
 * reward count, its price, the plan text and the coin balance, and records the values for the
 * later count-up. Get runs once: DeliverGift credits every reward of every plan item and flags the
 * plan in PlayerPrefs. ShowGainAnimation then flies an icon to the coin counter, counts the
 * balance up and closes the popup when the sequence completes.
 */
using UnityEngine;
using Holoville.HOTween;
using PriveLio;
using PriveLio.Diagnostics;
using PriveLio.Store.PromotionPlanner;

public class GiftPopupHandler : MonoBehaviour, IHandlerBase, IPopupWnd 
{
    public tk2dTextMesh description;
    public tk2dTextMesh itemCountText;
    public tk2dTextMesh itemPriceText;
    public Transform shine;
    
    public tk2dTextMesh coinText;
    public Transform coinIcon;
    public GameObject moveIcon;

    private int prevCoin;
    private int sumCoin;

    private bool isClick;

    private PriveLio.Store.PromotionPlanner.Plan plan;

    #region System
    void Awake()
    {
        Director.InspectPublicField(this);
    }

    public void DoDataExchange() { }

    #endregion

	#region Callback
    public void OnEnterPopup(object param)
    {
        // The check also fails on null, because "is" is false for null.
        Debugger.Assert(param is PriveLio.Store.PromotionPlanner.Plan && param != null, "GiftPopupHandler.OnEnterPopup : Param is wrong.");

        plan = (PriveLio.Store.PromotionPlanner.Plan)param;
        Debugger.Assert(plan.items.Length > 0);
        PriveLio.ShopItem item = Context.UncleBill.GetShopItemByID(plan.items[0].item);
        itemCountText.text = string.Format("{0:#,###0}", item.rewards[0].count);
        itemCountText.Commit();
        itemPriceText.text = string.Format("{0}", item.price);
        itemPriceText.Commit();
        description.text = plan.text;
        description.Commit();

        coinText.text = string.Format("{0:#,###0}", Wallet.GetItemCount("coin"));
        coinText.Commit();


        // The flying icon starts at z = 1 and moves to z = -5 when the sequence starts.
        moveIcon.transform.localPosition = new Vector3(0,0,1);


        // These two values fix the count-up target: a balance of 200 and a first reward of 100
        // count up to 300.
        this.prevCoin = Wallet.GetItemCount("coin");
        this.sumCoin = item.rewards[0].count;

        this.isClick = false;
        BMSoundHelper.Play("giftbox_reward");
    }

    public void OnLeavePopup()
    {
        BMSoundHelper.Play("popdown");
    }

    private void Get()
    {
        // isClick makes a repeated call do nothing, so the gift is delivered and animated only
        // once per entry.
        if (isClick)
            return;

        Debugger.Assert(plan != null);
        DeliverGift();
        ShowGainAnimation();

        isClick = true;
        BMSoundHelper.Play("ice_crush_click");
    }

    public void ShowGainAnimation()
    {
        var destPos = coinIcon.position;
        destPos.z = -5;


        // The sequence closes the popup when it completes. Its start callback moves the icon to
        // the front at z = -5.
        var seq = new Sequence(new SequenceParms().OnComplete(() =>
        {
            Close();
        }).OnStart(()=>{
			BMSoundHelper.Play("coin2");
            moveIcon.transform.localPosition = new Vector3(0,0,-5);
        }));

        TweenParms tp = new TweenParms();
        tp.Prop("localScale", Vector3.one * 1.7f);
        tp.Ease(EaseType.Linear);
        // Steps: grow to 1.7× over 1 s, then move to the coin icon over 0.5 s. The scale-back
        // inserted at 1 s runs alongside the move.
        seq.Append(HOTween.To(moveIcon.transform, 1, tp));

        tp = new TweenParms();
        tp.Prop("position", destPos);
        tp.Ease(EaseType.EaseOutQuad);
        seq.Append(HOTween.To(moveIcon.transform, 0.5f, tp));

        tp = new TweenParms();
        tp.Prop("localScale", Vector3.one );
        tp.Ease(EaseType.EaseOutQuad);
        seq.Insert(1, HOTween.To(moveIcon.transform, 0.5f,tp));

        // After the move, the coin sound plays and the counter counts up. A 1 s interval follows
        // before completion, so the whole sequence runs about 2.5 s.
        seq.AppendCallback(() =>
        {
			BMSoundHelper.Play("coin");

            tk2dTextMeshEx.IncreaseNumberWithAnimation(coinText, this.prevCoin + this.sumCoin, 0.5f);
        });

        seq.AppendInterval(1);
        seq.Play();
    }


    #endregion

    private void Close()
    {
        Scene.ClosePopup("GiftPopup");
    }

    /// <summary>
    /// Skips shop items that cannot be found. It credits every reward package of the rest under the
    /// "gift" source, then sets the plan's PlayerPrefs flag.
    /// </summary>
    public void DeliverGift()
    {
        foreach (var item in plan.items)
        {
            ShopItem shopItem = Context.UncleBill.GetShopItemByID(item.item);
            Debugger.Assert(shopItem != null);
            if (shopItem == null)
                continue;

            foreach (var package in shopItem.rewards)
            {
                Wallet.Gain(package.itemId, package.count, "gift");
            }
        }
        // The key is "PromotionPlanner." plus the plan name, set to 1.
        PlayerPrefs.SetInt("PromotionPlanner." + plan.name, 1);
    }
}
