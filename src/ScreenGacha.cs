/*
 * Runs the treasure-chest opening screen as a small state machine. NewBox brings a box on stage in
 * BoxIntro, OnBoxOnStage moves to WaitingForTap, and a tap or OK press calls OpenBox, which spends
 * a token and reveals prizes in OpeningBox. OnBoxExited then moves to ShowingPrize, where another
 * tap starts the next box while tokens remain. mNumTokens is a local count read from GachaManager,
 * decremented on each open and reloaded whenever OnUpdateInventory is broadcast. With no tokens
 * left the screen offers buying more through StoreKitListener price and purchase events, or a
 * reward video, and each store handler unsubscribes both of its pair once it runs.
 */
using UnityEngine;
using System.Collections.Generic;

public class ScreenGacha : ScreenBase {
    /// <summary>
    /// Steps of one box cycle; only WaitingForTap lets a tap open the box and only ShowingPrize
    /// lets a tap start the next one.
    /// </summary>
    enum State
    {
        BoxIntro,
        WaitingForTap,
        OpeningBox,
        ShowingPrize,
    }

    /// <summary>
    /// Store product id; PricesReceivedEvent looks its price up under the lowercase form of this
    /// id.
    /// </summary>
    const string _purchaseItem = "Gacha_Single";

    public UILabel TapToOpen;
    public UILabel PrizeLabel;
    public UILabel CollectionLabel;
    public GameObject GachaBox;
    public GameObject TreasureChestModel;
    Texture2D _texture;

    public UIWidget Buttons;
    public UIWidget SellPanel;
    public UIWidget BuyButton;
    public UILabel NoChestLabel;

    public GameObject OpenVFX;

    public UIWidget Container_Common;
    public UIWidget Container_Special;
    public UIWidget Container_Rare;
    public UIWidget Container_Legendary;

    public UISprite Video_Button;

    public UITexture[] Prizes_Common;
    public UITexture[] Prizes_Special;
    public UITexture[] Prizes_Rare;
    public UITexture[] Prizes_Legendary;

    /// <summary>
    /// Local token count: decremented in OpenBox before the inventory item is consumed, and reset
    /// from GachaManager by OnUpdateInventory.
    /// </summary>
    int mNumTokens = 0;

    string OpenSFX = "DE_Default/SFX/BDAud_ChestOpen";
    string AppearSFX = "DE_Default/SFX/BDAud_ChestAppear";
    State mState;
    /// <summary>
    /// Set in OpenBox when a prize completes a skin set and held until OnBoxExited shows the unlock
    /// screen, then cleared so that screen shows once.
    /// </summary>
    string _unlockedCharacter = null;
    string _setComplete = null;

    void DebugLogging(string text)
    {
    }

    void Start()
    {
        mNumTokens = GachaManager.GetInstance().TotalTokens();
        CheckForVungleVideo();

        // Open the box
        if (mNumTokens > 0)
        {
            DebugLogging("Start::NewBox");
            // With a token in hand the first box comes on stage at once; otherwise the branch
            // below hides the box and prize containers and shows the sell panel.
            NewBox(false);
        }
        else // Show empty state
        {
            DebugLogging("Start::NoBox");
            mState = State.BoxIntro;
            TapToOpen.enabled = false;
            Container_Common.gameObject.SetActive(false);
            Container_Special.gameObject.SetActive(false);
            Container_Rare.gameObject.SetActive(false);
            Container_Legendary.gameObject.SetActive(false);
            PrizeLabel.gameObject.SetActive(false);
            CollectionLabel.enabled = false;
            SellPanel.gameObject.SetActive(true);
            CheckForVungleVideo();
            GachaBox.SetActive(false);
        }

        // The buy button is shown in both branches, so more chests can be bought even while tokens
        // remain.
        BuyButton.gameObject.SetActive(true);
        NoChestLabel.text = Localization.Get("STR_NO_TREASURE_CHEST");
        InputManager.backPressedEvent += ActionBack;
    }

    void Update()
    {
        // OnClick runs first; when it opens the box the state becomes OpeningBox, so the
        // OnBoxTapped that follows does nothing and one press never opens two boxes.
        if (InputManager.GetButtonDown("OK"))
        {
            InputManager.Consume("OK");
            InputManager.Consume("PowerupGreen");
            OnClick();
            OnBoxTapped();
        }
    }
    void OnDestroy()
    {
        CleanupTexture();
        InputManager.backPressedEvent -= ActionBack;
    }
    void OnClick()
    {
        if (mState == State.WaitingForTap)
        {
            OnBoxTapped();
        }
        else if (mState == State.ShowingPrize)
        {
            // With no tokens left the prize stays on screen; OnBoxExited has already shown the
            // buttons for buying or a video.
            if (mNumTokens > 0)
            {
                DebugLogging("OnClick::NewBox");
                NewBox(true);
                CleanupTexture();
            }
        }
    }
    void NewBox(bool trigger)
    {
        DebugLogging("NewBox");
        CheckForVungleVideo();
        // Hides every prize container and label and resets the box rotation, so the previous prize
        // does not show through the new box intro.
        mState = State.BoxIntro;
        TapToOpen.enabled = false;
        Container_Common.gameObject.SetActive(false);
        Container_Special.gameObject.SetActive(false);
        Container_Rare.gameObject.SetActive(false);
        Container_Legendary.gameObject.SetActive(false);
        PrizeLabel.gameObject.SetActive(false);
        CollectionLabel.enabled = false;
        SellPanel.gameObject.SetActive(false);
        SoundManager.PlaySfx(AppearSFX);
        GachaBox.transform.rotation = Quaternion.identity;
        GachaBox.SetActive(true);
        DebugLogging("NewBox::SetTrigger::NewBox");
        Animator ani = GachaBox.GetComponent<Animator>();
        ani.SetTrigger("NewBox");
    }
    public void Finished()
    {
        CleanupTexture();
        MoveForward("next");
    }
    public void OnBoxTapped()
    {
        DebugLogging("OnBoxTapped");
        // Ignored in every other state, so a repeated tap during the open animation cannot spend
        // another token.
        if (mState == State.WaitingForTap)
        {
            OpenBox();
        }
    }
    public void OpenBox()
    {
        DebugLogging("OpenBox");
        GachaManager gacha = GachaManager.GetInstance();
        TapToOpen.enabled = false;
        mState = State.OpeningBox;
        DebugLogging("OpenBox::SetTrigger::OpenBox");
        Animator ani = GachaBox.GetComponent<Animator>();
        ani.SetTrigger("OpenBox");
        DebugLogging("OpenBox::SetTrigger::OpenChest");
        ani = TreasureChestModel.GetComponent<Animator>();
        ani.SetTrigger("OpenChest");
        // Only the local count drops here; the inventory item itself is consumed and saved after
        // the unlock checks below.
        mNumTokens--;
        if (OpenVFX != null)
        {
            VFXUtils.PlayVFX(OpenVFX);
        }
        SoundManager.PlaySfx(OpenSFX, 0.6F);

        // The token to spend is chosen once and used both to open the box and, further down, to
        // consume the same item from the inventory.
        TileId openToken = gacha.TokenToConsume();
        MysteryBox.CharmInfo[] prizes = gacha.OpenBox(openToken);
        SetPrizeTextures(prizes);
        SetPrizeDescription(prizes);

        //	Check for unlock
        for (int i = 0; i < prizes.Length; i++)
        {
            MysteryBox.CharmInfo prize = prizes[i];
            if ((prize.type & MysteryBox.BoxAttribute.CHARM) != 0)
            {
                int collected = gacha.GetCharmsCollected(prize.ID);
                // Remaining pieces of the charm set: with 5 in the set and 5 collected this is 0
                // and the reward unlocks; at 3 collected it is 2 and nothing unlocks.
                int totalAvailable = prize.totalAvailable - collected;
                if (totalAvailable <= 0)
                {
                    //	Unlock code
                    if ((prize.type & MysteryBox.BoxAttribute.UNLOCKSKIN) != 0)
                    {
                        CharacterManager.GetInstance().NewCharacterAvailable = true;
                        // The skin key and set name are kept for OnBoxExited, which shows the
                        // unlock screen after the box leaves.
                        _unlockedCharacter = prize.reward;
                        _setComplete = prize.displayName;

                        //	Achievement
                        Achievements.UnlockCharacter(_unlockedCharacter);
                    }
                    else if ((prize.type & MysteryBox.BoxAttribute.UNLOCKCAVE) != 0)
                    {
                        WorldsInfo world = WorldsInfo.Load();
                        foreach (CaveInfo cave in world.caves)
                        {
                            // Only caves flagged as charm unlocks and whose name equals the prize
                            // reward are unlocked.
                            if (CaveInfo.IsCharmUnlock(cave.type))
                            {
                                if (prize.reward == cave.name)
                                {
                                    WorldsInfo.Unlock(cave.name);
                                }
                            }
                        }
                    }
                    //	Flurry: reward unlocked
                    FlurryListener.onRewardUnlocked(prize.ID);
                }
            }
        }

        InventoryManager.GetInstance().ConsumeItem(openToken, 1);
        InventoryManager.GetInstance().SaveInventory();

        // The broadcast reaches this screen's OnUpdateInventory too, which resets mNumTokens from
        // GachaManager.
        UIRoot.Broadcast("OnUpdateInventory");
    }
    /// <summary>
    /// Moves BoxIntro to WaitingForTap and shows the tap prompt; it is the only step that lets a
    /// tap open the box.
    /// </summary>
    public void OnBoxOnStage()
    {
        DebugLogging("OnBoxOnStage");
        mState = State.WaitingForTap;
        TapToOpen.enabled = true;
    }

    void SetPrizeDescription(MysteryBox.CharmInfo[] prizes)
    {
        string reward = string.Empty;
        string charmReward = Localization.Get("STR_CHECK_COLLECTION");
        string resultString = "STR_YOU_WON_A_X_LOOT";
        GachaManager gacha = GachaManager.GetInstance();
        // Prize count picks the text: 1 names the prize itself with STR_YOU_WON_A, while 2, 3 and
        // 10 keep STR_YOU_WON_A_X_LOOT with the rare, ultra rare and legendary loot keys.
        switch (prizes.Length)
        {
            case 1:
                //	Only one treasure chest reward
                resultString = "STR_YOU_WON_A";
                MysteryBox.CharmInfo singlePrize = prizes[0];
                reward = singlePrize.displayName;
                // Only a single charm prize replaces the default check-collection line with set
                // progress or an unlock message.
                if ((singlePrize.type & MysteryBox.BoxAttribute.CHARM) != 0)
                {
                    int collected = gacha.GetCharmsCollected(singlePrize.ID);
                    int totalAvailable = singlePrize.totalAvailable - collected;
                    // With 2 still to collect, the message is formatted with 2 as its first
                    // argument and the localized collection name as its second.
                    if (totalAvailable > 0)
                    {
                        string collectResultString = string.Empty;
                        if ((singlePrize.type & MysteryBox.BoxAttribute.UNLOCKSKIN) != 0)
                        {
                            collectResultString = Localization.Get("STR_COLLECT_X_TO_UNLOCK_NEW_HERO_Y");
                        }
                        else if ((singlePrize.type & MysteryBox.BoxAttribute.UNLOCKCAVE) != 0)
                        {
                            collectResultString = Localization.Get("STR_COLLECT_X_TO_UNLOCK_NEW_WORLD_Y");
                        }
                        else
                        {
                            collectResultString = Localization.Get("STR_COLLECT_X_TO_UNLOCK_Y");
                        }
                        string collectionName = Localization.Get(gacha.GetRewardName(singlePrize.reward));
                        charmReward = string.Format(collectResultString, totalAvailable, collectionName);
                    }
                    else
                    {
                        string collectResultString = Localization.Get("STR_YOU_UNLOCKED_X");
                        string collectionName = Localization.Get(gacha.GetRewardName(singlePrize.reward));
                        charmReward = string.Format(collectResultString, collectionName);
                    }
                }
                break;
            case 2: reward = "STR_LOOT_RARE"; break;
            case 3: reward = "STR_LOOT_ULTRA_RARE"; break;
            case 10: reward = "STR_LOOT_LEGENDARY"; break;
        }
        // Both the format key and the reward pass through Localization, so the single prize's
        // displayName is looked up as a key too.
        PrizeLabel.text = string.Format(Localization.Get(resultString), Localization.Get(reward));
        PrizeLabel.gameObject.SetActive(true);

        CollectionLabel.text = charmReward;
        CollectionLabel.enabled = true;
    }

    void SetPrizeTextures(MysteryBox.CharmInfo[] prizes)
    {
        UITexture[] targets = null;
        // The same prize counts as in SetPrizeDescription choose which container is shown and
        // which texture slots receive the prizes.
        switch (prizes.Length)
        {
            case 1: targets = Prizes_Common; Container_Common.gameObject.SetActive(true); break;
            case 2: targets = Prizes_Special; Container_Special.gameObject.SetActive(true); break;
            case 3: targets = Prizes_Rare; Container_Rare.gameObject.SetActive(true); break;
            case 10: targets = Prizes_Legendary; Container_Legendary.gameObject.SetActive(true); break;
        }
        // Stops at whichever is shorter, the prizes or the texture slots, so prizes beyond the
        // slot count are not shown.
        for (int i = 0; i < prizes.Length && i < targets.Length; i++)
        {
            // Preview textures are loaded from a folder for the current game resolution, by each
            // prize's file name.
            Texture2D LoadedImage = (Texture2D)Resources.Load("UI/Preview/" + ResolutionSwitchController.GameResolution + "/" + prizes[i].filename, typeof(Texture2D));
            targets[i].mainTexture = LoadedImage;
            // Each slot's scale tween is rewound before playing so it animates again when the slot
            // is reused.
            targets[i].gameObject.GetComponent<TweenScale>().ResetToBeginning();
            targets[i].gameObject.GetComponent<TweenScale>().PlayForward();
        }
    }
    public void OnBoxExited()
    {
        DebugLogging("OnBoxExited");
        // The unlock screen opens here, after the box has left, rather than in OpenBox while the
        // prize animation is running.
        if (_unlockedCharacter != null)
        {
            Achievements.ShowBanner();
            UIController.GetInstance().LoadUnlockCharacter(_unlockedCharacter, Localization.Get(_setComplete));
            _unlockedCharacter = null;
            _setComplete = null;
        }
        mState = State.ShowingPrize;
        DebugLogging("OnBoxExited::SetTrigger::CloseChest");
        Animator ani = TreasureChestModel.GetComponent<Animator>();
        ani.SetTrigger("CloseChest");
        // With no tokens left the buttons appear, and the video button is refreshed to match.
        if (mNumTokens <= 0)
        {
            Buttons.gameObject.SetActive(true);
            CheckForVungleVideo();
        }
    }
    public void ActionBuyTreasureChest()
    {
        // Both handlers stay subscribed until one price result arrives; either of them removes
        // both.
        StoreKitListener.priceListSucceedsEvent += PricesReceivedEvent;
        StoreKitListener.priceListFailsEvent += PricesRequestFailed;
        StoreKitListener.GetPrices();
    }
    void PurchaseTreasureChest(bool value)
    {
        if (value)
        {
            UIController.GetInstance().LoadMTX();
            StoreKitListener.purchaseFailsEvent += PurchaseFailsDelegate;
            StoreKitListener.purchaseSucceedsEvent += PurchaseSucceedsDelegate;
            // Purchase handlers are added only after the player agrees, and each removes both so a
            // later purchase does not call them twice.
            StoreKitListener.Purchase(_purchaseItem);
        }
    }
    public void ActionFreeChest()
    {
        if (VungleListener.IsVideoAvailable())
        {
            UIController.GetInstance().LoadPopup("STR_WATCH_VIDEO_TITLE", "STR_WATCH_VIDEO_TEXT", "STR_YES", "STR_NO", WantToWatchVideo);
        }
        else
        {
            UIController.GetInstance().LoadPopup("STR_NO_VIDEO_TITLE", "STR_NO_VIDEO_TEXT", "STR_OK", null, null);
        }
    }
    void PurchaseSucceedsDelegate()
    {
        Debug.Log("Purchase was complete!");
        StoreKitListener.purchaseFailsEvent -= PurchaseFailsDelegate;
        StoreKitListener.purchaseSucceedsEvent -= PurchaseSucceedsDelegate;
        UIController.GetInstance().UnloadMTX();
        UIController.GetInstance().LoadPopup("STR_TRANSACTION", "STR_PURCHASE_SUCCESSFUL", "STR_OK", null, PurchaseSuccessfulConfirmed);
        //  Flurry: Sale
        FlurryListener.onPurchaseComplete("Gacha", _purchaseItem);
        UIRoot.Broadcast("OnUpdateInventory");
    }
    void OnUpdateInventory()
    {
        mNumTokens = GachaManager.GetInstance().TotalTokens();
    }
    void PurchaseFailsDelegate(bool cancelled, string error)
    {
        Debug.Log("Purchase failed!");
        StoreKitListener.purchaseFailsEvent -= PurchaseFailsDelegate;
        StoreKitListener.purchaseSucceedsEvent -= PurchaseSucceedsDelegate;
        UIController.GetInstance().UnloadMTX();

        // A store error whose text contains cancel in any letter case is treated as a
        // cancellation, not an error.
        if (error != null && error.ToLowerInvariant().Contains("cancel"))
            cancelled = true;

        if (cancelled)
        {
            UIController.GetInstance().LoadPopup("STR_TRANSACTION", "STR_PURCHASE_CANCELLED", "STR_OK", null, null);
            //  Flurry: Sale
            FlurryListener.onPurchaseFail("Gacha", _purchaseItem, "Cancelled", null);
        }
        else
        {
            string popuptext = Localization.Get("STR_PURCHASE_ERROR");
            // The raw store error, when there is one, is appended on its own line after the
            // localized message.
            if (error != null)
                popuptext += "\n" + error;
            UIController.GetInstance().LoadPopup("STR_TRANSACTION", popuptext, "STR_OK", null, null);
            //  Flurry: Sale
            FlurryListener.onPurchaseFail("Gacha", _purchaseItem, "Error", error);
        }
    }
    void PurchaseSuccessfulConfirmed(bool value)
    {
        // After a confirmed purchase a fresh box comes on stage straight away.
        NewBox(mState == State.ShowingPrize);
    }
    void CheckForVungleVideo()
    {
        bool video = VungleListener.IsVideoAvailable();
        // The video button shows only when a video is available and no tokens are left; with 1
        // token it stays hidden even if a video is ready.
        video &= mNumTokens <= 0;
        Video_Button.gameObject.SetActive(video);
    }
    void WantToWatchVideo(bool wantToWatch)
    {
        if (wantToWatch)
        {
            MoveForward("video");
        }
    }
    public void ActionStats()
    {
        CleanupTexture();
        MoveForward("stats");
    }
    public void ActionOdds()
    {
        CleanupTexture();
        MoveForward("prizes");
    }
    public void ActionStore()
    {
        CleanupTexture();
        MoveForward("store");
    }
    void ActionBack()
    {
        Finished();
    }
    void CleanupTexture()
    {
        if (_texture != null)
        {
            // Unloads the asset and clears the field, so a second call does nothing.
            Resources.UnloadAsset(_texture);
            _texture = null;
        }
    }
    void PricesReceivedEvent(Dictionary<string, string> list)
    {
        StoreKitListener.priceListSucceedsEvent -= PricesReceivedEvent;
        StoreKitListener.priceListFailsEvent -= PricesRequestFailed;
        UIController.GetInstance().UnloadMTX();

        string text = Localization.Get("STR_MORE_TOKEN");
        string lowerItem = _purchaseItem;
        lowerItem = _purchaseItem.ToLowerInvariant();
        // Prices are keyed by lowercase product id, so gacha_single is looked up; the message gets
        // 5 and that price as its two arguments.
        text = string.Format(text, 5.ToString(), list[lowerItem]);
        UIController.GetInstance().LoadPopup("STR_GET_MORE", text, "STR_YES", "STR_NO", PurchaseTreasureChest);
    }

    void PricesRequestFailed()
    {
        // On failure only the subscriptions and the MTX overlay are removed; no popup is shown.
        Debug.Log("PricesReceivedEvent: failed ");
        StoreKitListener.priceListSucceedsEvent -= PricesReceivedEvent;
        StoreKitListener.priceListFailsEvent -= PricesRequestFailed;
        UIController.GetInstance().UnloadMTX();
    }
}
