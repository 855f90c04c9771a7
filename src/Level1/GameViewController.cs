/*
 * Runs a three-stage shopping level, with each stage chained to the next through animation and
 * tween completion callbacks. First the player drags tray tools onto shelf products to fill their
 * gaps. Next the player drags products into the cart in the order the character asks for. Last the
 * products are scanned and bagged, and money is dropped into a drawer. HandleTarget.userInteger
 * carries each product's display index so tools, shelf items, the thought bubble, scan items and
 * the screen can be matched, and Start must run RandomDisplayTarget before wiring listeners that
 * read those HandleTargets.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Bone2D;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Level1
{

public class GameViewController : BaseGameViewController
{
	[Space]
	public LevelStartStory startStory;
    public LevelFinishStory finishStory;
    public SpriteDragHoverListener[] dragProducts;
    public Collider2D shoppingCartTarget;
    public Collider2D scanAreaTarget;
    public CollisionTriggerTool[] itemTools;

    [Header("购物车放置商品个数")]
    public int collectProductCount = 6;
    public RectTransform bottomDragTools;
    /// <summary>
    /// Counts tools delivered to shelf products; when it reaches itemTools.Length the tray stage
    /// ends. It is never reset.
    /// </summary>
    private int placeDoneCount;
    /// <summary>
    /// Entry i is the picture index shown on dragProducts[i], a shuffled permutation of
    /// 0..dragProducts.Length-1.
    /// </summary>
    private List<int> randomDisplayIndex = new List<int>();
    /// <summary>
    /// Shuffled permutation of 0..itemTools.Length-1, assigned to tools in array order.
    /// </summary>
    private List<int> randomToolDisplayIndex = new List<int>();
    /// <summary>
    /// Request queue: element 0 is the product the character currently wants, removed on each
    /// accepted placement.
    /// </summary>
    private List<int> randomProductOrderList = new List<int>();
    /// <summary>
    /// Indices in the order they were accepted into the cart, later replayed to build the scan
    /// items.
    /// </summary>
    private List<int> collectedProductsOrder = new List<int>();

    private Armature conveyorArm; //传送带
    private Armature scanisterArm; //扫描仪
    private Transform productParent; //需要扫描的商品parent

    private Transform dragPrefab;//拿出来扫描的target
    private Armature view2MainArmature;

    private Transform scanedProductParent; //需要装袋的商品parent
    private Collider2D bagTarget;// 装袋 target
    private Text moneyText;

    private Transform moneyParent;
    private Bone2D.Armature view3Armature;
    private Transform cashierView;


    void Awake() 
    {
        // Both arrays are filled from the scene here, replacing anything assigned in the
        // inspector.
        dragProducts = container.Find("View1/Products").GetComponentsInChildren<SpriteDragHoverListener>();
        itemTools = GameObject.Find("Bottom_Anchor").transform.Find("ProductDragTools").GetComponentsInChildren<CollisionTriggerTool>();
    }

    /// <summary>
    /// Gives every tool and shelf product a random picture and a HandleTarget holding that index,
    /// and sets up the random request order.
    /// </summary>
    void RandomDisplayTarget() 
    {
        randomDisplayIndex.Clear();
        for (int i = 0; i < dragProducts.Length; i++)
        {
            randomDisplayIndex.Add(i);
            randomProductOrderList.Add(i);
        }
        // Two independent shuffles: one decides which picture each shelf slot shows, the other
        // decides the order the character asks for products.
        randomDisplayIndex.Shuffle();
        randomProductOrderList.Shuffle();

        for (int i = 0; i < itemTools.Length; i++)
        {
            randomToolDisplayIndex.Add(i);
        }
        randomToolDisplayIndex.Shuffle();

        // This tool loop must run before the product loop, because CheckProductMiss reads the
        // HandleTargets added here.
        for (int i = 0; i < itemTools.Length; i++)
        {
            var armature = itemTools[i].GetComponentInChildren<Armature>().transform;
            armature.Find("slots/1_cargo").GetComponent<Slot>().displayIndex = randomToolDisplayIndex[i];
            // A displayIndex of -1 hides a slot; the same convention is used for every slot in
            // this class.
            armature.Find("slots/2_shadow").GetComponent<Slot>().displayIndex = -1;

            var handleTarget = armature.gameObject.AddComponent<HandleTarget>();
            handleTarget.userInteger = randomToolDisplayIndex[i];
        }

        for (int i = 0; i < dragProducts.Length; i++)
		{
            var armature = dragProducts[i].GetComponentInChildren<Armature>().transform;
            var cargoSlot = armature.Find("slots/1_cargo").GetComponent<Slot>();
            var shadowSlot = armature.Find("slots/2_shadow").GetComponent<Slot>();

            var index = randomDisplayIndex[i];
            cargoSlot.displayIndex = index;
            // Example with 8 products and 3 tools: tools carry indices 0..2, so exactly the shelf
            // products showing pictures 0, 1 and 2 also show their shadow slot.
            if (CheckProductMiss(index))
			{
                shadowSlot.displayIndex = index;

            }
            else
			{
                shadowSlot.displayIndex = -1;
            }

            var handleTarget = armature.gameObject.AddComponent<HandleTarget>();
            handleTarget.userInteger = randomDisplayIndex[i];
		}
    }

    /// <summary>
    /// Linear search over the tools for one whose HandleTarget holds displayIndex. It needs the
    /// HandleTargets added in RandomDisplayTarget, since GetComponent would otherwise return null.
    /// </summary>
    bool CheckProductMiss(int displayIndex)
	{
        for (int i = 0; i < itemTools.Length; i++)
        {
            Transform armature = itemTools[i].GetComponentInChildren<Armature>().transform;
            var handleTarget = armature.GetComponent<HandleTarget>();
            if (handleTarget.userInteger == displayIndex)
			{
                return true;
			}
        }
        return false;
    }
 
    /// <summary>
    /// 禁止拖动商品
    /// </summary>
    private void SetProductsDragEnable(bool enable)
    {
        foreach (var item in dragProducts)
        {
            item.dragger.touchEnable = enable;
        }
    }

    /// <summary>
    /// Locks dragging, randomizes, then attaches listeners at the end of the frame.
    /// </summary>
    IEnumerator Start() 
    {
        SetProductsDragEnable(false);

        RandomDisplayTarget();

        yield return new WaitForEndOfFrame();
        foreach (var item in dragProducts)
        {
            item.AddSpecifiedTarget(shoppingCartTarget);

            item.callBack.OnHoverEnterEvent.AddListener(OnProductHoverShopingCart);

            //拖拽的监听
            item.callBack.OnPickEvent.AddListener(delegate (GameObject tool) {

                AudioManager.Instance.PlaySoundEffect("UI/tools_picked");
            });
        }

        //拖拽一个消失一个
        foreach (CollisionTriggerTool tool in itemTools)
        {
            // This is the HandleTarget added to the tool's armature in RandomDisplayTarget.
            int displayIndex = tool.GetComponentInChildren<HandleTarget>().userInteger;
            // Pairs each tool with the shelf product showing the same index, so a tool only reacts
            // when hovering its matching product.
            Collider2D target = GetDragProductsCollider(displayIndex);
            tool.AddCollider(target);
            // The foreach variable is fresh on each pass, so each listener receives its own tool.
            tool.onHoverCollisionsEvt.AddListener(() => { OnToolHoverTarget(tool); });
            tool.dragHideTip = LevelPageManager.Instance.uiController.handTip.gameObject;

          
        }

    }

    /// <summary>
    /// Returns the collider of the first shelf product whose HandleTarget matches, or null if none
    /// does.
    /// </summary>
    Collider2D GetDragProductsCollider(int productIndex)
    {
        foreach (var item in dragProducts)
        {
            HandleTarget sTarget = item.GetComponentInChildren<HandleTarget>();
            if (sTarget.userInteger == productIndex)
            {
                return item.GetComponentInChildren<Collider2D>();
            }
        }
        return null;
    }
    /// <summary>
    /// Starts the intro story. When it ends, the tray slides in and the hand hint points at the
    /// first tray tool.
    /// </summary>
    public void ShowStory(Action callBack) 
    {
        startStory.StartStory();
        startStory.OnStoryEnd += () =>
        {
            AudioManager.Instance. PlaySoundEffect("UI/tray_in");
            // Slides the tray up to y 27 with an overshoot; the hint appears only after the slide
            // completes.
            bottomDragTools.DOAnchorPosY(27, 0.5f).SetEase(Ease.OutBack).OnComplete(delegate
            {
                //显示指引
                LevelPageManager.Instance.uiController.ShowHandTip(bottomDragTools.GetChild(0).transform.position, new Vector3(0, 0, 0));

            });
            AudioManager.Instance.PlaySoundEffect("Vo/9");
            // The caller's callback runs right away, without waiting for the tray tween.
            callBack();
        };
    }

    protected override void PreLoadComplete()
    {
        base.PreLoadComplete();
    }

    public void ZoomInBody()
    {
        container.DOScale(1.5f, 0.4f).SetEase(Ease.OutQuart);
        container.DOLocalMove(new Vector3(-0.31f, 2.64f, 0), 0.4f).SetEase(Ease.OutSine);
    }

    /// <summary>
    /// Scales and moves container and bg together over 2 s. The callback fires when the container
    /// move completes.
    /// </summary>
    public void ZoomInHead(Action callback = null)
    {
        float duration = 2f;
        Ease ease = Ease.OutQuad;
        container.DOScale(1.3f, duration).SetEase(ease);
        container.DOLocalMove(new Vector3(0.2f, -0.5f, 0), duration, false).SetEase(ease).OnComplete(() =>
        {
            if (callback != null)
                callback();
        });

        bg.DOScale(1.2f, duration).SetEase(ease);
        bg.DOLocalMove(new Vector3(0.2f, 0.5f, 0), duration, false).SetEase(ease);
    }

    /// <summary>
    /// Restores scale 1 and the origin position for both container and bg over 1.2 s.
    /// </summary>
    public void ZoomOut(Action callback = null)
    {
        float duration = 1.2f;
        Ease ease = Ease.OutQuad;
        container.DOScale(1f, duration).SetEase(ease);
        container.DOLocalMove(Vector3.zero, duration, false).SetEase(ease).OnComplete(() =>
        {
            if (callback != null)
                callback();
        });

        bg.DOScale(1f, duration).SetEase(ease);
        bg.DOLocalMove(Vector3.zero, duration, false).SetEase(ease);
    }

    void ShowMainArmature()
    {

    }

    /// <summary>
    /// Called when a tray tool hovers its paired product. It flies the tool in, hides the tool and
    /// the product's shadow, and counts the delivery.
    /// </summary>
    void OnToolHoverTarget(CollisionTriggerTool tool)
    {
        // currentCollider is the product collider added in Start, so armTransform is that
        // product's armature.
        Transform target = tool.currentCollider.transform;
        Transform armTransform = target.GetComponentInChildren<Armature>().transform;

        tool.transform.DORotate(Vector3.zero, 0.5f);
        CommonToolLogicManager.Instance.HandleMoveToTarget(tool, delegate {
            AudioManager.Instance.PlaySoundEffect("place");
            tool.transform.DOScale(Vector3.one, 0.2f).OnComplete(delegate {
                tool.gameObject.SetActive(false);

                //粉尘特效
                LevelPageManager.Instance.PlayQuanpingsmallParticleAt(tool.transform);

                //商品出现放下
                armTransform.Find("slots/2_shadow").GetComponent<Slot>().displayIndex = -1;


                // Pre-increment: with 3 tools, the third delivery makes the count 3 and ends the
                // tray stage.
                if (++placeDoneCount == itemTools.Length)
                {
                    AudioManager.Instance.PlaySoundEffect("UI/tray_out");

                    // Slides the tray off to y -283 with InBack, mirroring the slide-in in
                    // ShowStory.
                    bottomDragTools.DOAnchorPosY(-283, 0.5f).SetEase(Ease.InBack).OnComplete(delegate
                    {


                        //人物开始走
                        LevelPageManager.Instance.PlayRandomSoundImmediately();
                        AudioManager.Instance.PlaySoundEffect("Vo/10", 1f, 1.5f);

                        AudioManager.Instance.PlaySoundEffect("walk");
                        mainArmature.PlayAnimation("10", delegate {

                            // Shelf products become draggable only after the walk animation
                            // finishes.
                            SetProductsDragEnable(true);

                            mainArmature.PlayAnimation("1shopstandby");

                            ShowOrderAnimation();

                        });
                    });
                }

            });
        }
        );
    }


    /// <summary>
    /// Accepts a product into the cart only if it is the current request; any other product
    /// hovering the cart changes nothing.
    /// </summary>
    void OnProductHoverShopingCart(GameObject tool, GameObject target)
    {
        var hoverTool = tool.GetComponent<SpriteDragHoverListener>();
        HandleTarget hoverPro = tool.GetComponentInChildren<HandleTarget>();
     
        if (randomProductOrderList[0] == hoverPro.userInteger)
        {
            hoverTool.HideTargetIndicator(target);
            hoverTool.dragger.PauseDragState();
            // Removing the cart target stops an accepted product from triggering this again.
            hoverTool.RemoveSpecifiedTarget(target);

            tool.transform.SetParent(target.transform);
        
            //飞的动画
            tool.transform.DOJump(target.transform.position, 2f, 1, 0.5f).OnComplete(delegate
            {
                OnPlaceRightProduct();
                AudioManager.Instance.PlaySoundEffect("place");
            });

            // Recorded immediately rather than after the jump, so collectedProductsOrder follows
            // the acceptance order.
            collectedProductsOrder.Add(hoverPro.userInteger);
        }
    }  

    /// <summary>
    /// Shows the head of the request queue in the character's thought bubble slot and plays the
    /// think animation; it does nothing when the queue is empty.
    /// </summary>
    void ShowOrderAnimation()
    {
	    if (randomProductOrderList.Count == 0)
		{
            return;
        }

        int displayIndex = randomProductOrderList[0];
        Debug.Log("displayIndex: " + displayIndex);

        // The HandleTarget on mainArmature is added on first use and then holds the current
        // request index.
        HandleTarget handleTarget = mainArmature.GetComponent<HandleTarget>();
        if (!handleTarget)
        {
            handleTarget = mainArmature.gameObject.AddComponent<HandleTarget>();
        }
        handleTarget.userInteger = displayIndex;

        //眨眼变脸(1_glue:一个zero为空的slot)
        Slot gSlot = mainArmature.transform.Find("slots/1_glue").GetComponent<Slot>();
        gSlot.displayIndex = displayIndex;
        AudioManager.Instance.PlaySoundEffect("thought_bubble");
        mainArmature.PlayAnimation("2think", delegate
        {
            mainArmature.PlayAnimation("3thinkstandby");

        }, 0.1f);
    }
    
    /// <summary>
    /// Pops the satisfied request and hides the bubble. It then either ends the choosing stage or
    /// celebrates and asks for the next product.
    /// </summary>
    void OnPlaceRightProduct()
    {
        randomProductOrderList.RemoveAt(0);

        //先把他隐藏
        Slot gSlot = mainArmature.transform.Find("slots/1_glue").GetComponent<Slot>();
        gSlot.displayIndex = -1;

        // Example with 8 products and collectProductCount 6: choosing stops once 2 requests
        // remain, after 6 accepted placements.
        if (randomProductOrderList.Count == dragProducts.Length - collectProductCount)
		{
            SetProductsDragEnable(false);

            OnChooseProductsDone();
        }
        else
		{
            // Range(0, 10) yields 0..9, so values 5..9 play the voice line, about half the time.
            if (UnityEngine.Random.Range(0, 10) > 4)
            {
                AudioManager.Instance.PlaySoundEffect("Vo/11");
            }
            else
            {
                LevelPageManager.Instance.PlayRandomSoundImmediately();
            }
            mainArmature.PlayAnimation("4bingo", delegate
            {
                ShowOrderAnimation();

            },0);
        }
    }

    void OnChooseProductsDone() 
    {
        LevelPageManager.Instance.PlayRandomSoundImmediately();

        AudioManager.Instance.PlaySoundEffect("walk", 1, 3.5f);
        AudioManager.Instance.PlaySoundEffect("Vo/13", 1, 0.7f);
        mainArmature.PlayAnimation("13", delegate {

            ShowScanCodeView();

            ShowScanProduct();
        });
    }

    /// <summary>
    /// Activates the checkout view and caches its parts. It then spawns one draggable scan item per
    /// collected product, all stacked at ProductPos.
    /// </summary>
    void ShowScanCodeView() 
    {
        Transform view2 = container.Find("View2");
        view2.gameObject.SetActive(true);

        view2MainArmature = view2.Find("view2_lv1").GetComponent<Armature>();
        conveyorArm = view2MainArmature.transform.Find("root/table/conveyor").GetComponent<Armature>();
        scanisterArm = view2MainArmature.transform.Find("root/table/scanister").GetComponent<Armature>();
        dragPrefab = view2.Find("cargoDragPrefab");
        productParent = view2.Find("ProductPos");
        scanedProductParent = view2MainArmature.transform.Find("root/table/NewProductPos");
        bagTarget = view2MainArmature.transform.Find("root/table/BagTarget").GetComponent<Collider2D>();
        moneyText = view2MainArmature.transform.Find("root/table/TextCanvas/Money").GetComponent<Text>();

        moneyText.text = string.Empty;

        //生成商品
        for (int i = 0; i < collectedProductsOrder.Count; i++)
        {
            // Items are created in collection order, so productParent's child order matches it.
            var instance = GameObject.Instantiate(dragPrefab);
            var instanceHover = instance.GetComponent<SpriteDragHoverListener>();

            instance.transform.SetParent(productParent);
            instance.transform.localPosition = Vector3.zero;
            instanceHover.AddSpecifiedTarget(scanAreaTarget);

            instanceHover.dragger.OnBeginDragAction += delegate (SpriteDrag obj) {
                scanisterArm.PlayAnimation("2light");
            };

            instanceHover.dragger.OnEndDragAction += delegate (SpriteDrag obj) {
                scanisterArm.PlayAnimation("1standby");
            };

            instanceHover.callBack.OnHoverEnterEvent.AddListener(OnProductHoverInScanArea);

            Armature armature = instance.GetComponentInChildren<Armature>();
            armature.transform.Find("slots/1_cargo").GetComponent<Slot>().displayIndex = collectedProductsOrder[i];
            armature.transform.Find("slots/2_shadow").GetComponent<Slot>().displayIndex = -1;

            // Here the HandleTarget sits on the item's root, not on its armature;
            // OnProductHoverInScanArea reads it from the root.
            var handleTarget = instanceHover.gameObject.AddComponent<HandleTarget>();
            handleTarget.userInteger = collectedProductsOrder[i];
        }

        view2MainArmature.PlayAnimation("5walk1", delegate {

            AudioManager.Instance.PlaySoundEffect("Vo/14");
            view2MainArmature.PlayAnimation("6scanstandby");
        });
    }

    /// <summary>
    /// Handles an item reaching the scanner. It parks the item, shows its index on the screen, and
    /// adds a random price. It also retargets the item at the bag and queues the next conveyor
    /// item.
    /// </summary>
    void OnProductHoverInScanArea(GameObject tool, GameObject target)
    {
         var hoverTool = tool.GetComponent<SpriteDragHoverListener>();
         hoverTool.dragger.PauseDragState();

        tool.transform.DOMove(target.transform.position,0.5f);
        hoverTool.RemoveSpecifiedTarget(target,false);
        // The scan area is swapped for the bag as the item's only new target, so the next drag
        // must go to the bag.
        hoverTool.AddSpecifiedTarget(bagTarget, bagTarget.transform.Find("Arrow"));

        Slot computerDisplaySlot = view2MainArmature.transform.Find("slots/1_glue2").GetComponent<Slot>();

        AudioManager.Instance.PlaySoundEffect("scan");
        scanisterArm.PlayAnimation("3scan",delegate {

            //复位
            scanisterArm.PlayAnimation("1standby");
            //放入文件夹
            tool.transform.SetParent(scanedProductParent);
            // Scattered up to ±0.5 on x and y so scanned items do not stack exactly.
            var addOffset = new Vector3((UnityEngine.Random.Range(-0.5f, 0.5f)), (UnityEngine.Random.Range(-0.5f, 0.5f)), 0);

            //复位
            hoverTool.dragger.EndDragAndBackPosition(scanedProductParent.position + addOffset);

            // By now the item has been reparented off productParent, so ShowScanProduct sees one
            // fewer child.
            StartCoroutine(DelayCallBack(0.5f,delegate {
                computerDisplaySlot.displayIndex = -1;
                ShowScanProduct();
            }));
        }, 0);
        //电脑屏幕变亮
        computerDisplaySlot.displayIndex = hoverTool.GetComponent<HandleTarget>().userInteger;


        // Swapping the listener means each item is scanned once and its next hover is handled as
        // bagging.
        hoverTool.callBack.OnHoverEnterEvent.RemoveListener(OnProductHoverInScanArea);
        hoverTool.callBack.OnHoverEnterEvent.AddListener(OnProductHoverBagArea);

        //添加钱
        HandleTarget moneySave = moneyText.GetComponent<HandleTarget>();
        if (moneySave ==null)
		{
          moneySave =  moneyText.gameObject.AddComponent<HandleTarget>();
        }
        moneySave.userFloat += UnityEngine.Random.Range(1f,5f);
        moneyText.text = moneySave.userFloat.ToString("F1");
    }

    /// <summary>
    /// Bags an item with a jump, shrink and spin. It opens the cashier view when the scanned-items
    /// parent has emptied.
    /// </summary>
    void OnProductHoverBagArea(GameObject tool, GameObject target) 
    {
        AudioManager.Instance.PlaySoundEffect("place");
        var hoverTool = tool.GetComponent<SpriteDragHoverListener>();
        hoverTool.dragger.PauseDragState();
        hoverTool.HideTargetIndicator(target);

        hoverTool.transform.SetParent(target.transform);
        hoverTool.transform.DOJump(target.transform.position, 2.5f, 1, 0.7f).OnComplete(() =>
        {
            // Each bagged item is reparented to the bag, so this counts only items still waiting
            // at NewProductPos.
            if (scanedProductParent.childCount == 0)
            {
                LevelPageManager.Instance.PlayRandomSoundImmediately();
                 ShowCashierView();
            }
        });
        hoverTool.transform.DOScale(Vector3.zero, 0.5f).SetDelay(0.2f);
        hoverTool.transform.DORotate(new Vector3(0,0,360f), 0.5f).SetRelative(true);
    }

    /// <summary>
    /// Ends scanning when no items remain on the conveyor; otherwise, after 0.3 s, it slides the
    /// first remaining item 3 units left while the conveyor animates.
    /// </summary>
    void ShowScanProduct()
    {
        if (productParent.childCount == 0)
        {
            OnScanFinished();
        }
        else {
            StartCoroutine(DelayCallBack(0.3f,delegate {
                    // Child 0 is the earliest remaining item in collection order.
                    var instance = productParent.GetChild(0);

                    conveyorArm.PlayAnimation("2move",delegate {
                        conveyorArm.PlayAnimation("1standby");
                    });

                instance.transform.DOLocalMoveX(-3, 1.5f).SetRelative();
            }));
        }
    }

    /// <summary>
    /// Plays the walk-off, then the put-standby animation.
    /// </summary>
    void OnScanFinished()
    {
        LevelPageManager.Instance.PlayRandomSoundImmediately();

        view2MainArmature.PlayAnimation("7walk2", delegate {

            AudioManager.Instance.PlaySoundEffect("16");
            view2MainArmature.PlayAnimation("8putstandby");


        });
    }

    /// <summary>
    /// Activates the drawer view and pairs each money piece with a drawer collider. After 1 s it
    /// opens the drawer and shows the hint.
    /// </summary>
    void ShowCashierView()
    {
        cashierView = container.Find("View3");
        cashierView.gameObject.SetActive(true);


        view3Armature = cashierView.Find("drawer").GetComponent<Armature>();
        moneyParent = cashierView.Find("MoneyParent");

        var drawer = view3Armature.transform.Find("slots/desk12");
        var drawerTarget = drawer.GetComponentsInChildren<Collider2D>();
        for (int i = 0; i < moneyParent.childCount; i++)
        {
            var moneyDragHover = moneyParent.GetChild(i).GetComponent<SpriteDragHoverListener>();
            // Pairing is by index, so the drawer slot needs at least as many colliders as
            // moneyParent has children.
            moneyDragHover.AddSpecifiedTarget(drawerTarget[i]);
            moneyDragHover.callBack.OnHoverEnterEvent.AddListener(OnMoneyHoverDrawer);

            moneyDragHover.transform.localScale = Vector3.zero;
            // Staggered pop-in: the piece at index 2 starts growing after 0.4 s.
            moneyDragHover.transform.DOScale(Vector3.one, 0.5f).SetDelay(i * 0.2f);

            moneyDragHover.callBack.OnPickEvent.AddListener(delegate(GameObject money) {

                LevelPageManager.Instance.uiController.HideHandTip();
            });
        }

        StartCoroutine(DelayCallBack(1, delegate
        {
            AudioManager.Instance.PlaySoundEffect("drawer_open");
            view3Armature.PlayAnimation("2open",delegate {
                AudioManager.Instance.PlaySoundEffect("Vo/15");
                LevelPageManager.Instance.uiController.ShowHandTip(moneyParent.position, new Vector3(0, 0, 0));

            }, 0);
        }));
    }

    /// <summary>
    /// Fades the money piece into its drawer collider, then hides it. Payment finishes when
    /// moneyParent has no children left.
    /// </summary>
    void OnMoneyHoverDrawer(GameObject tool, GameObject target)
    {
        var moneyHover = tool.GetComponent<SpriteDragHoverListener>();
        moneyHover.dragger.PauseDragState();

        moneyHover.GetComponent<SpriteRenderer>().DOFade(0, 0.5f);
        // Reparenting to the drawer target is what lowers moneyParent.childCount for the check
        // below.
        tool.transform.SetParent(target.transform);
        AudioManager.Instance.PlaySoundEffect("place", 1, 0.1f);
        moneyHover.transform.DOMove(target.transform.position, 0.5f).OnComplete(delegate {

            moneyHover.gameObject.SetActive(false);
            //粉尘特效
            LevelPageManager.Instance.PlayQuanpingsmallParticleAt(target.transform);


            if (moneyParent.childCount == 0)
			{
                OnPutMoneyDone();
            }
        });


    }

    /// <summary>
    /// Plays the payoff effects, closes the drawer, hides the cashier view and plays the final
    /// animation before finishing.
    /// </summary>
    void OnPutMoneyDone()
    {
        LevelPageManager.Instance.quanpingsmallParticle.transform.position = Vector3.zero;
        LevelPageManager.Instance.quanpingsmallParticle.Play();
        AudioManager.Instance.PlaySoundEffect("UI/shiny");

        LevelPageManager.Instance.PlayRandomSoundImmediately(); 

        AudioManager.Instance.PlaySoundEffect("drawer_close");
        view3Armature.PlayAnimation("3close", delegate {

            cashierView.gameObject.SetActive(false);
            view2MainArmature.PlayAnimation("17", delegate {

                OnAllToolsDone();
            });
            AudioManager.Instance.PlaySoundEffect("Vo/17");


        });
    }

    /// <summary>
    /// Finishes the level 0.7 s later through StartFinishStory and OnGameDone.
    /// </summary>
    protected override void OnAllToolsDone()
	{
        StartCoroutine(StartFinishStory());
    }

    IEnumerator StartFinishStory()
    {
        yield return new WaitForSeconds(0.7f);

        OnGameDone();
    }

    protected override void OnGameDone()
    {
        base.OnGameDone();
    }

}

}
