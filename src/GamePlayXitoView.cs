/*
 * Drives the table screen for a Xito card game, built on the TLMN table view. It sends the local
 * player's betting choices as BettingActionRequestXiTo requests and redraws seats, cards, chip
 * piles and results as its public handlers are called with game data. Amounts are drawn as piles
 * of pooled chip objects: ConvertMoneyToChip splits an amount into power-of-ten denominations, and
 * CalculateChip spawns that many chips under one parent Transform per denomination. The center
 * parents are looked up through hashChips and each player's through that player's own table. Start
 * must run before any chip method, because it creates hashChips and assigns the chip values.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using MVC.entrance.gate;
using UnityEngine;
using UnityEngine.UI;

public class GamePlayXitoView : GamePlayTLMNView
{
    /// <summary>
    /// Chip denominations by index. Start sets each value to 10^i, so the list must stay in
    /// ascending order for ConvertMoneyToChip. SpawnChip spawns a chip from the pool named after
    /// the matching entry.
    /// </summary>
    public List<ChipInfor> lstSlostChip;
    public List<ChipInfor> lstChipBetInSlost;

    public Transform center;
    public Transform showCards;
    public Transform choseCards;
    public PlayerViewXito[] playerViewXito;
    /// <summary>
    /// Center pile parents, one per denomination and at the same index as lstSlostChip. Start
    /// registers them in hashChips under each chip value.
    /// </summary>
    public Transform[] typeChips;
    /// <summary>
    /// Maps a chip value, a boxed long, to the center Transform that stacks chips of that value.
    /// Lookups must also use long keys.
    /// </summary>
    Hashtable hashChips;
    public long money;
    public long total_money;
    public GameObject[] cards;
    public GameObject txtHighestCards;
    public GameObject objFinishGame;
    public Button btnTo, btnToTatCa, btnTo12, btnTo14, btnToX2, btnTheo, btnNhuong, btnUpBo;
    public Text txtTotalMoney, txtMoneyCall, txtGameType;

    protected List<ChipInfor> chipPool = new List<ChipInfor>();
    public Sprite[] sprChi;
    public Image resultCards;

    /// <summary>
    /// Indexed by a Chi result cast to int in ShowEfectWin, so the order of these strings must
    /// follow the order of the Chi values. sprChi is indexed the same way in ShowCurrentResult.
    /// </summary>
    public string[] template_result_string = new string[] { "Mậu thầu", "Đôi", "Thú", "Sám", "Sảnh", "Thùng", "Cù lũ", "Tứ quý", "Thùng phá sảnh" };

    /// <summary>
    /// Maps an action byte to its button. HandChangeTurn enables only the buttons whose bytes the
    /// server sends, and an action byte with no entry here throws KeyNotFoundException.
    /// </summary>
    public Dictionary<byte, Button> allButtonBettings;

    /// <summary>
    /// Pause in seconds that OnPlayerBet waits before rebuilding the center pile.
    /// ConvertMoneyToChip writes it from the number of chips in the last split.
    /// </summary>
    private float time_wait;

    /// <summary>
    /// Registers this view's mediator under the GAME_PLAY_XITO id and subscribes to dialog
    /// confirms. OnDestroy removes both, so the two methods must stay paired.
    /// </summary>
    protected virtual void Awake()
    {
        Utility.ChangeFrontInObject(gameObject);
        Gate.instance.registerMediator(new GamePlayXitoMediator(this, (uint)eSFSGameCMD.GAME_PLAY_XITO));
        ManagerSingleton<EventDispatcher>.Instance.EventDialogConfirm += OnDialogConfirm;
    }

    private void Start()
    {
        // Appends the room id to whatever text the label already holds.
        lblRoomId.text += Singleton<GameManager>.Instance.room.Id;
        hashChips = new Hashtable();
        for (int i = 0; i < lstSlostChip.Count; i++)
        {

            // Gives slot i the value 10^i. With four slots the values are 1, 10, 100 and 1000, so
            // slot order in the scene fixes the denominations.
            lstSlostChip[i].chipValue = (long)Mathf.Pow(10f, i);
            hashChips.Add(lstSlostChip[i].chipValue, typeChips[i]);

            for (int j = 0; j < playerViewXito.Length; j++)
            {
                // Each seat gets the same keys, bound to that seat's own pile parents. Every
                // PlayerViewXito therefore needs at least as many typeChips as there are chip
                // slots.
                playerViewXito[j].hashChips.Add(lstSlostChip[i].chipValue, playerViewXito[j].typeChips[i]);
            }
        }

        // Each button sends exactly one action byte and changes nothing locally. The table only
        // updates when the game data comes back through the handlers below.
        btnChat.onClick.AddListener(() => { OnShowChat(); });
        btnTo.onClick.AddListener(() => { Betting((byte)ActionGameXiTo.CHECK); });
        btnToTatCa.onClick.AddListener(() => { Betting((byte)ActionGameXiTo.ALL_IN); });
        btnTo12.onClick.AddListener(() => { Betting((byte)ActionGameXiTo.BET_1_2); });
        btnTo14.onClick.AddListener(() => { Betting((byte)ActionGameXiTo.BET_1_4); });
        btnToX2.onClick.AddListener(() => { Betting((byte)ActionGameXiTo.BET_X2); });
        btnUpBo.onClick.AddListener(() => { Betting((byte)ActionGameXiTo.FOLD); });
        btnTheo.onClick.AddListener(() => { Betting((byte)ActionGameXiTo.CALL); });
        btnNhuong.onClick.AddListener(() => { Betting((byte)ActionGameXiTo.BET); });

        allButtonBettings = new Dictionary<byte, Button>();
        allButtonBettings.Add((byte)ActionGameXiTo.CHECK, btnTo);
        allButtonBettings.Add((byte)ActionGameXiTo.ALL_IN, btnToTatCa);
        allButtonBettings.Add((byte)ActionGameXiTo.BET_1_2, btnTo12);
        allButtonBettings.Add((byte)ActionGameXiTo.BET_1_4, btnTo14);
        allButtonBettings.Add((byte)ActionGameXiTo.BET_X2, btnToX2);
        allButtonBettings.Add((byte)ActionGameXiTo.FOLD, btnUpBo);
        allButtonBettings.Add((byte)ActionGameXiTo.CALL, btnTheo);
        allButtonBettings.Add((byte)ActionGameXiTo.BET, btnNhuong);
        // Every betting button starts disabled. HandChangeTurn turns on the allowed ones when it
        // is the local player's turn.
        SetEnableButton(false);

        CreatChatUI();
    }

    /// <summary>
    /// Sets all eight betting buttons at once. HandChangeTurn calls it with false before
    /// re-enabling only the allowed subset.
    /// </summary>
    public void SetEnableButton(bool enable)
    {
        btnTo.interactable = enable;
        btnToTatCa.interactable = enable;
        btnTo12.interactable = enable;
        btnTo14.interactable = enable;
        btnToX2.interactable = enable;
        btnUpBo.interactable = enable;
        btnTheo.interactable = enable;
        btnNhuong.interactable = enable;
    }

    /// <summary>
    /// Sends the chosen action to the server without waiting for a reply or touching the view.
    /// </summary>
    void Betting(byte action)
    {
        NetworkEngine.SendGamePlayExtensionRequest(new BettingActionRequestXiTo(action));
    }

    public void ShowCurrentResult(byte[] cards)
    {
        // The Chi result of the cards is cast to int to pick the sprite. SetNativeSize then
        // resizes the image to that sprite.
        resultCards.sprite = sprChi[(int)CheckCardsResult(cards)];
        resultCards.SetNativeSize();
        resultCards.gameObject.SetActive(true);
    }

    public virtual void OnDestroy()
    {
        Gate.instance.removeMediator((uint)eSFSGameCMD.GAME_PLAY_XITO);
        GamePlayBase<GamePlayXitoManager>.Instance.ClearPlayersInGame();
        ManagerSingleton<EventDispatcher>.Instance.EventDialogConfirm -= OnDialogConfirm;
    }

    /// <summary>
    /// Spawns one pooled chip and places it in the pile under trans. With a player and no finish
    /// flag, the chip is first parented to the seat so it starts at the seat's origin. SetParent
    /// keeps its world position when it moves under trans, and then it tweens into the pile.
    /// </summary>
    private void OnChipAnimation(PlayerViewXito pl, ChipInfor chip, Transform trans, bool isFinish)
    {
        if (chip != null)
        {
            Transform trChip = SpawnChip(chip.chipValue);

            if (pl != null && !isFinish)
            {
                trChip.SetParent(pl.transform);
            }
            else
            {
                trChip.SetParent(trans);
            }
            trChip.localPosition = Vector3.zero;

            // The height is read before the chip joins trans along the seat path, but after it has
            // joined along the other path. Into an empty pile, a chip from a seat lands at y = 0,
            // while a chip placed with no player lands at y = 5.
            float y = trans.childCount * 5;
            float x = 0f;
            trChip.SetParent(trans);
            trChip.localScale = new Vector3(1, 1, 1);
            trChip.eulerAngles = new Vector3(-52, 0, 0);
            // Chips with no player appear in place at once. Chips from a seat slide linearly over
            // 0.2 s in local space.
            if (pl == null)
            {
                trChip.localPosition = new Vector3(x, y, 1);
            }
            else
            {
                iTween.MoveTo(trChip.gameObject, iTween.Hash("x", x, "y", y, "time", 0.2f, "easetype", iTween.EaseType.linear, "islocal", true));
            }
            Singleton<AudioManager>.Instance.PlaySound(AudioManager.SoundEfectCard.CHIP_BAY);
        }
    }

    /// <summary>
    /// Plays one player's betting action. When money is positive, it flies that amount from the
    /// seat into the center, waits, clears every center pile, then redraws the pot from
    /// totalBetting. After that it shows the action badge and folds the cards on FOLD. Nothing
    /// happens for unknown or empty seats.
    /// </summary>
    public IEnumerator OnPlayerBet(string userName, long money, byte action, long totalBetting)
    {
        PlayerViewXito view = FindPlayerViewXiTo(userName);
        if (view != null && view.player != null)
        {
            //bet
            if (money > 0)
            {
                // CalculateChip runs synchronously up to its first yield, so its
                // ConvertMoneyToChip call has already set time_wait when the next line reads it.
                StartCoroutine(CalculateChip(view, money, false));
                yield return new WaitForSeconds(time_wait);
                for (int i = 0; i < lstSlostChip.Count; i++)
                {
                    Transform tran_removed = (Transform)hashChips[lstSlostChip[i].chipValue];
                    for (int j = tran_removed.childCount - 1; j >= 0; j--)
                    {
                        PoolBoss.Despawn(tran_removed.GetChild(j));
                    }
                }
                yield return new WaitForSeconds(0.2f);
                // The pot is rebuilt with no player, so these chips are placed instantly rather
                // than flown in.
                StartCoroutine(CalculateChip(null, totalBetting, false));
            }
            // Hides the badge from this seat's previous action before showing the new one.
            if (view.currentBetting != null) view.currentBetting.SetActive(false);

            if (view.player != null)
            {
                // A balance of zero shows the all-in marker instead of a badge. Otherwise
                // objTypeBettings is indexed by the action byte, so it needs an entry at every
                // action value.
                if (view.player.playerInfo.money == 0)
                {
                    view.objChoiTatTay.SetActive(true);
                }
                else
                {
                    view.objTypeBettings[action].SetActive(true);
                    view.currentBetting = view.objTypeBettings[action];
                }

                //Up bài
                if (action == (byte)ActionGameXiTo.FOLD)
                {
                    UpBai(view);
                }
            }
        }
    }


    /// <summary>
    /// Splits money into per-denomination counts, in ascending order like lstSlostChip, and spawns
    /// chips for each denomination. A denomination is skipped when its count is zero or already
    /// equals the number of chips in its center pile. For example, 230 with values 1, 10 and 100
    /// gives [0, 3, 2]. If the center 100 pile already holds 2 chips, no 100 chips are added.
    /// </summary>
    IEnumerator CalculateChip(PlayerViewXito pl, long money, bool isFinish)
    {
        List<long> bet = new List<long>();
        for (int i = 0; i < lstSlostChip.Count; i++) bet.Add(lstSlostChip[i].chipValue);
        List<int> result = ConvertMoneyToChip(money, bet);
        for (int i = 0; i < result.Count; i++)
        {
            // This check always counts the center pile, even when isFinish sends the chips to the
            // player's piles. MoveChipToPlayer empties the center first, so every non-zero count
            // spawns.
            if (result[i] != ((Transform)hashChips[lstSlostChip[i].chipValue]).childCount && result[i] > 0)
                for (int j = 0; j < result[i]; j++)
                {
                    if (!isFinish)
                    {
                        // Yields before each chip so that betting chips appear one after another.
                        // The finish path below spawns them all in the same frame.
                        yield return new WaitForSeconds(0f);
                        OnChipAnimation(pl, lstSlostChip[i], (Transform)hashChips[lstSlostChip[i].chipValue], isFinish);
                    }
                    else
                    {
                        OnChipAnimation(pl, lstSlostChip[i], (Transform)pl.hashChips[lstSlostChip[i].chipValue], isFinish);
                    }

                }
        }
    }

    /// <summary>
    /// Finds the slot whose value matches exactly, spawns from the pool named after that slot, and
    /// stamps the chip with the value. Returns null for a value that is not a denomination.
    /// </summary>
    public Transform SpawnChip(long chipValue)
    {
        for (int i = 0; i < lstSlostChip.Count; i++)
        {
            if (lstSlostChip[i].chipValue == chipValue)
            {
                Transform trChip = PoolBoss.SpawnInPool(lstSlostChip[i].name, Vector3.zero, Quaternion.identity);
                trChip.GetComponent<ChipInfor>().SetMoney(chipValue);
                return trChip;
            }
        }
        return null;
    }

    /// <summary>
    /// Greedy split from the largest value down. It expects lstMoney in ascending order and returns
    /// counts in that same order. For 230 with [1, 10, 100], it takes 2 hundreds (30 left), then 3
    /// tens (0 left), then 0 ones. The counts [2, 3, 0] are reversed to [0, 3, 2]. The total is 5
    /// chips, so time_wait becomes 0.6 s.
    /// </summary>
    public List<int> ConvertMoneyToChip(long money, List<long> lstMoney)
    {
        List<int> stack_chip = new List<int>();
        int count = 0;
        for (int i = lstMoney.Count; i > 0; i--)
        {
            if (money >= lstMoney[i - 1])
            {
                // money / lstMoney[i - 1] is long integer division, and the result then passes
                // through float to int.
                int numChip = Mathf.FloorToInt(money / lstMoney[i - 1]);

                stack_chip.Add(numChip);
                money -= (numChip * lstMoney[i - 1]);
                count += numChip;
            }
            else
            {
                stack_chip.Add(0);
            }
        }
        // Sets a side effect that OnPlayerBet relies on. An amount of zero or less produces all
        // zeros and leaves the wait at 0.5 s.
        time_wait = (count * 0.02f) + 0.5f;
        stack_chip.Reverse();
        return stack_chip;
    }

    /// <summary>
    /// Winning animation. It empties the center piles, builds the won amount directly in the
    /// winner's own piles, and after one second despawns those piles again.
    /// </summary>
    IEnumerator MoveChipToPlayer(PlayerViewXito view, long money)
    {
        for (int i = 0; i < lstSlostChip.Count; i++)
        {
            Transform tran_removed = (Transform)hashChips[lstSlostChip[i].chipValue];
            for (int j = tran_removed.childCount - 1; j >= 0; j--)
            {
                PoolBoss.Despawn(tran_removed.GetChild(j));
            }
        }

        StartCoroutine(CalculateChip(view, money, true));

        yield return new WaitForSeconds(1f);
        for (int i = 0; i < lstSlostChip.Count; i++)
        {
            Transform tran_removed = (Transform)view.hashChips[lstSlostChip[i].chipValue];
            for (int j = tran_removed.childCount - 1; j >= 0; j--)
            {
                PoolBoss.Despawn(tran_removed.GetChild(j));
            }
        }
    }

    /// <summary>
    /// Lays out the best hand under showCards and shows its name above them. Each card is created,
    /// shown face up, made unclickable and kept in the cards field, which replaces the previous
    /// array.
    /// </summary>
    private void ShowHighestCards(byte[] cards, string textHighestCards)
    {
        showCards.gameObject.SetActive(true);
        this.cards = new GameObject[cards.Length];
        for (var j = 0; j < cards.Length; j++)
        {
            TLMNCard model = new TLMNCard();
            model.InitCard(cards[j], ESide.Side_0);
            if (model != null)
            {
                if (model.gameObj == null)
                {
                    model.OnInstanceCard(cardPrefab, showCards, showCards.position, new Vector3(1f, 1f, 1f), Quaternion.Euler(0f, 180f, 0f));
                }
                model.gameObj.SetActive(true);
                model.gameObj.GetComponent<CardTexture>().SetCard(model.cardId);
                model.gameObj.transform.SetParent(showCards.transform);
                model.OnDisCard(j, showCards.position, cards.Length);
                model.gameObj.transform.rotation = Quaternion.Euler(Vector3.zero);
                model.gameObj.GetComponent<CardTexture>().DisibleClickCard = true;
                model.ChangeState(CardState.DisCard);
                this.cards[j] = model.gameObj;
            }
        }
        for (int i = this.cards.Length - 1; i >= 0; i--)
        {
            // Integer division of the length happens before the subtraction. With 5 cards the
            // offsets are -2 to 2, so x goes from -70 to 70 in steps of 35 and the move times run
            // from 0.6 to 0.8 s.
            iTween.MoveTo(this.cards[i],
                iTween.Hash("x", 35f * Mathf.Floor(i - this.cards.Length / 2), "time", 0.7f + Mathf.Floor(i - this.cards.Length / 2) * 0.05f,
                "easetype", iTween.EaseType.linear, "islocal", true));
        }

        txtHighestCards.SetActive(true);
        txtHighestCards.transform.GetComponentInChildren<Text>().text = textHighestCards;
        txtHighestCards.transform.SetAsLastSibling();
        // SetAsLastSibling keeps the label drawn above the fanned cards before it scales up to
        // 0.6.
        iTween.ScaleTo(txtHighestCards, iTween.Hash("x", 0.6f, "y", 0.6f, "z", 0.6f, "time", 0.5f, "islocal", true, "easetype", iTween.EaseType.easeOutCirc));
    }

    /// <summary>
    /// Copies the given cards at half size into choseCards, then scales the parent of choseCards up
    /// from the size the other methods leave it at. ShowCardOpen and ShowEfectWin shrink that
    /// parent back to zero.
    /// </summary>
    private void ShowChooseCards(List<ICard> cards)
    {
        for (var j = 0; j < cards.Count; j++)
        {
            XiToCard model = new XiToCard();
            model.InitCard(cards[j].cardId, ESide.Side_0);
            if (model != null)
            {
                if (model.gameObj == null)
                {
                    model.OnInstanceCard(cardPrefab, choseCards, choseCards.position, new Vector3(0.5f, 0.5f, 0.5f), Quaternion.Euler(0f, 180f, 0f));
                }
                model.gameObj.SetActive(true);
                model.gameObj.GetComponent<CardTexture>().SetCard(model.cardId);
                model.gameObj.transform.SetParent(choseCards.transform);
                model.gameObj.transform.rotation = Quaternion.Euler(Vector3.zero);
                model.ChangeState(CardState.None);
            }
        }
        iTween.ScaleTo(choseCards.parent.gameObject, iTween.Hash("x", 1f, "y", 1f, "z", 1f, "time", 0.5f, "islocal", true, "easetype", iTween.EaseType.easeOutCirc));
    }

    /// <summary>
    /// Reveals a player's opened card. For the local player, every other card is dimmed and packed
    /// left at KHOANG_CACH spacing in list order. The opened card moves to 1 spacing in the 5-card
    /// game and 2 otherwise, and becomes the last sibling so it draws on top. The choose panel then
    /// closes.
    /// </summary>
    public void ShowCardOpen(string userName, byte cardID)
    {
        PlayerViewTLMN player = FindPlayerView(userName);
        if (player != null && player.player != null)
        {
            if (currentPlayer.playerInfo.username.Equals(userName))
            {
                int index = 0;
                for (int i = 0; i < player.player.playerCards.Count; i++)
                {
                    if (player.player.playerCards[i].cardId != cardID)
                    {
                        iTween.MoveTo(player.player.playerCards[i].gameObj, iTween.Hash("x", index * XiToCard.KHOANG_CACH, "time", 0.3f, "islocal", true));
                        player.player.playerCards[i].gameObj.GetComponent<Image>().color = new Color(0.7f, 0.7f, 0.7f);
                        player.player.playerCards[i].gameObj.transform.SetSiblingIndex(index);
                        index++;
                    }
                    else
                    {
                        var x = GamePlayBase<GamePlayXitoManager>.Instance.game_type == 5 ? 1 : 2;
                        iTween.MoveTo(player.player.playerCards[i].gameObj, iTween.Hash("x", x * XiToCard.KHOANG_CACH, "time", 0.3f, "islocal", true));
                        player.player.playerCards[i].gameObj.transform.SetAsLastSibling();
                    }
                }
                iTween.ScaleTo(choseCards.parent.gameObject, iTween.Hash("x", 0f, "y", 0f, "z", 0f, "time", 0.5f, "islocal", true, "easetype", iTween.EaseType.easeOutCirc));
            }
            else
            {
                // For other players, only the last card is flipped to show cardID. Nothing happens
                // if that seat has no card objects.
                int last_card = player.player.playerCards.Count - 1;
                if (last_card >= 0 && player.player.playerCards[last_card].gameObj != null)
                {
                    player.player.playerCards[last_card].OnShowCard(player.player.playerCards[last_card].gameObj.transform.localPosition, Vector3.zero, 1, 0, cardID);
                }
            }
        }
    }

    /// <summary>
    /// Deals the cards that have no object yet. Ending the start delay and countdown and hiding the
    /// start button comes first.
    /// </summary>
    public void DrawCard(int count, int position, byte[] arrayCards, byte[] publicCards)
    {
        isDelayStartGame = false;
        StopTimeStart();
        btnStart.gameObject.SetActive(false);
        Singleton<AudioManager>.Instance.PlaySound(AudioManager.SoundEfectCard.BAI_CHIA);
        for (var i = 0; i < playerViewXito.Length; i++)
        {
            if (playerViewXito[i].btnInfo.gameObject.activeInHierarchy)
            {
                // The loop starts at the number of card objects already under portCard, so calling
                // it again for a later street adds only the new cards. Each one flies in from
                // centerPort with a 0.1 s delay per position.
                for (var j = playerViewXito[i].portCard.transform.childCount; j < playerViewXito[i].player.playerCards.Count; j++)
                {

                    playerViewXito[i].player.playerCards[j].OnInstanceCard(cardPrefab, playerViewXito[i].portCard.transform, centerPort.transform.position, new Vector3(0.5f, 0.5f, 0.5f), Quaternion.Euler(0f, 180f, 0f));
                    playerViewXito[i].player.playerCards[j].OnMoveCard(playerViewXito[i].portCard.transform, playerViewXito[i].portCard.transform.position, 0.5f, 0.1f * j, j);

                    // For the local user, once public cards exist, every card is dimmed first and
                    // then restored if it appears in publicCards.
                    if (publicCards.Length > 0 && playerViewXito[i].player.playerInfo.username.Equals(Singleton<GameManager>.Instance.userInfo.username))
                    {
                        playerViewXito[i].player.playerCards[j].gameObj.GetComponent<Image>().color = new Color(0.7f, 0.7f, 0.7f);
                        for (int l = 0; l < publicCards.Length; l++)
                        {
                            if (publicCards[l] == playerViewXito[i].player.playerCards[j].cardId)
                            {
                                playerViewXito[i].player.playerCards[j].gameObj.GetComponent<Image>().color = new Color(1f, 1f, 1f);
                            }
                        }
                    }
                }
            }
        }
        // The choose panel opens only for position 0, on a deal of at most three cards with no
        // public cards yet.
        if (position == 0)
        {
            if (playerViewXito[0].player.playerCards.Count > 0 && arrayCards.Length <= 3 && publicCards.Length == 0)
            {
                ShowChooseCards(playerViewXito[0].player.playerCards);
            }
        }

    }

    public override void ShowCardFinish(SummaryTLMN model)
    {
    }

    /// <summary>
    /// Folds a seat. The local player's cards stay face up but dimmed, while other players' cards
    /// are turned face down by a coroutine per card.
    /// </summary>
    public void UpBai(PlayerViewXito view)
    {
        if (view != null && view.player != null)
        {
            if (currentPlayer.playerInfo.username.Equals(view.player.playerInfo.username))
            {
                for (int i = 0; i < view.player.playerCards.Count; i++)
                {
                    if (view.player.playerCards[i].gameObj != null)
                    {
                        view.player.playerCards[i].gameObj.GetComponent<Image>().color = new Color(0.7f, 0.7f, 0.7f);
                    }
                }
            }
            else
            {
                for (int i = 0; i < view.player.playerCards.Count; i++)
                {
                    if (view.player.playerCards[i].gameObj != null)
                    {
                        StartCoroutine(view.player.playerCards[i].gameObj.GetComponent<CardTexture>().FaceDownCard());
                    }
                }
            }
        }
    }

    /// <summary>
    /// Returns the best Chi among the card combinations, comparing Chi values by their enum order.
    /// Fewer than five cards, or exactly five, are scored directly. For more, each card is dropped
    /// in turn and the rest are scored recursively. Seven cards give 7 six-card sets, each giving 6
    /// five-card sets, so ChiMauBinh scores 42 hands (with repeats).
    /// </summary>
    public Chi CheckCardsResult(byte[] cards)
    {
        if (cards.Length < 5)
        {
            return new ChiMauBinh(cards).GetResult();
        }

        else
        {
            Chi best = Chi.MauThau;
            if (cards.Length == 5)
            {
                var result = new ChiMauBinh(cards).GetResult();
                if (best < result)
                {
                    best = result;
                }
            }
            else
            {
                for (int i = 0; i < cards.Length; i++)
                {
                    byte[] new_cards = new byte[cards.Length - 1];
                    int index_add = 0;
                    for (int j = 0; j < cards.Length; j++)
                    {
                        if (j != i)
                        {
                            new_cards[index_add] = cards[j];
                            index_add++;
                        }
                    }
                    if (cards.Length >= 5)
                    {
                        Chi get_chi = CheckCardsResult(new_cards);
                        if (get_chi > best)
                        {
                            best = get_chi;
                        }
                    }

                }
            }

            return best;
        }
    }
    /// <summary>
    /// Shows the end of a hand. After a one-second delay it opens the finish overlay and closes the
    /// choose panel. For each listed player with cards on the table, it reveals the final cards,
    /// highlights the best five, moves the cards onto the overlay, names the hand, pays winners in
    /// chips and shows the best hand for the top player.
    /// </summary>
    public IEnumerator ShowEfectWin(ActionGameXiToModel model)
    {
        SetEnableButton(false);
        yield return new WaitForSeconds(1f);
        objFinishGame.SetActive(true);
        Singleton<AudioManager>.Instance.PlaySound(AudioManager.SoundEfectCard.WIN, false);
        iTween.ScaleTo(choseCards.parent.gameObject, iTween.Hash("x", 0f, "y", 0f, "z", 0f, "time", 0.5f, "islocal", true, "easetype", iTween.EaseType.easeOutCirc));
        for (int j = 0; j < model.data.players.Length; j++)
        {
            PlayerViewXito view = FindPlayerViewXiTo(model.data.players[j].userName);
            if (view != null && view.player != null && view.player.playerCards != null && view.player.playerCards.Count > 0)
            {

                int index_result = 0;
                if (model.data.players[j].cards != null)
                {
                    for (int k = 0; k < view.player.playerCards.Count; k++)
                    {
                        // Turns a card over only where the server's final card differs from the
                        // one shown locally, such as a hidden card. The k bounds keep the reads
                        // inside the server's card array.
                        if (k < model.data.players[j].cards.Bytes.Length &&
                            model.data.players[j].cards.Bytes[k] != view.player.playerCards[k].cardId)
                        {
                            view.player.playerCards[k].OnShowCard(view.player.playerCards[k].gameObj.transform.localPosition, Vector3.zero, 1, 0.1f * k, model.data.players[j].cards.Bytes[k]);
                        }

                        // The inner loop dims the card on each bestCards entry it does not match
                        // and stops on a match with full color. The card therefore ends bright if
                        // it appears anywhere in bestCards and dim otherwise. An empty bestCards
                        // leaves its color as it was.
                        if (k < model.data.players[j].cards.Bytes.Length && model.data.players[j].bestCards != null)
                        {
                            for (int l = 0; l < model.data.players[j].bestCards.Bytes.Length; l++)
                            {
                                if (model.data.players[j].cards.Bytes[k] != model.data.players[j].bestCards.Bytes[l])
                                {
                                    view.player.playerCards[k].gameObj.GetComponent<Image>().color = new Color(0.7f, 0.7f, 0.7f);
                                }
                                else
                                {
                                    view.player.playerCards[k].gameObj.GetComponent<Image>().color = new Color(1f, 1f, 1f);
                                    break;
                                }
                            }
                        }
                    }

                    // Moves the card holder under the overlay so it stays visible above it.
                    // RestartGame puts it back under the seat.
                    view.portCard.transform.SetParent(objFinishGame.transform);
                    view.portCard.transform.SetAsFirstSibling();
                    index_result = 0;
                    if (model.data.players[j].bestCards != null)
                    {
                        index_result = (int)CheckCardsResult(model.data.players[j].bestCards.Bytes);
                    }
                    if (view.resultFinish != null)
                    {
                        view.resultFinish.GetComponent<Text>().text = template_result_string[index_result];
                        view.resultFinish.SetActive(true);
                    }
                }

                view.DeActiveAllObject();

                view.ShowMoneyExchange(model.data.players[j].moneyExchange);
                // A winner gets the chip animation, its info panel is lifted above the overlay and
                // the win icon is shown. The hand name is hidden for a winner.
                if (model.data.players[j].moneyExchange > 0)
                {
                    StartCoroutine(MoveChipToPlayer(view, model.data.players[j].moneyExchange));
                    view.btnInfo.transform.SetParent(objFinishGame.transform);
                    view.btnInfo.transform.SetAsFirstSibling();
                    view.iconResult[0].gameObject.SetActive(true);
                    if (view.resultFinish != null)
                    {
                        view.resultFinish.SetActive(false);
                    }
                }

                if (model.data.players[j].isBest && model.data.players[j].bestCards != null)
                {
                    ChiMauBinh chi = new ChiMauBinh(model.data.players[j].bestCards.Bytes);
                    // The best hand is shown in the center only when it ranks at least Thu. It
                    // shows the cards from bobaiChi together with the name already picked for this
                    // seat.
                    if (chi.GetResult() >= Chi.Thu)
                    {
                        ShowHighestCards(chi.bobaiChi.ToArray(), template_result_string[index_result]);
                    }
                }
                view.StopCountDown();
            }
        }

    }

    /// <summary>
    /// Resets the table for a new hand. The pot label goes to zero and every active seat loses its
    /// badges and win icon. Seated players lose their card objects and card list, and get their
    /// info panel and card holder back under their own transform, which undoes ShowEfectWin.
    /// </summary>
    public override void RestartGame()
    {
        txtTotalMoney.text = "0";
        foreach (PlayerViewXito player in GetPlayerActive())
        {
            player.resultFinish.SetActive(false);
            player.DeActiveAllObject();
            player.iconResult[0].gameObject.SetActive(false);
            if (player.player != null)
            {
                player.player.inTurn = false;

                for (int k = player.portCard.transform.childCount - 1; k >= 0; k--)
                {
                    Destroy(player.portCard.transform.GetChild(k).gameObject);
                }
                player.player.playerCards.Clear();
                player.btnInfo.transform.SetParent(player.transform);
                player.btnInfo.transform.SetAsFirstSibling();
                player.portCard.transform.SetParent(player.transform);
                player.portCard.transform.SetAsFirstSibling();
            }
        }

        for (int i = choseCards.childCount - 1; i >= 0; i--)
        {
            Destroy(choseCards.GetChild(i).gameObject);
        }

        // txtHighestCards sits inside showCards, so it is skipped here to survive the reset.
        for (int i = showCards.childCount - 1; i >= 0; i--)
        {
            GameObject child = showCards.GetChild(i).gameObject;
            if (child != txtHighestCards)
            {
                Destroy(child);
            }
        }
        showCards.gameObject.SetActive(false);
        objFinishGame.SetActive(false);
    }

    /// <summary>
    /// Applies a full table snapshot to the pot, call and room-bet labels and the game-type label.
    /// In the begin state it also starts the start countdown, where 15000 ms becomes 15 s. A
    /// positive pot is redrawn as center chips with no player, so they appear in place.
    /// </summary>
    public void HandUpdateGame(UpdateDataXiToModel model)
    {
        lblBetRoom.text = "Mức cược " + Utility.Convert.Chip(Singleton<GameManager>.Instance.betRoom);
        txtMoneyCall.text = Utility.Convert.Chip(model.alldata.callBetting);
        txtTotalMoney.text = Utility.Convert.Chip(model.alldata.totalBetting);
        if (model.data.gameState == (byte)CauBinh3Instruction.GAME_STATE_BEGIN)
        {
            isDelayStartGame = true;
            if (model.data.time > 0)
            {
                ShowStartTime((int)TimeSpan.FromMilliseconds(model.data.time).TotalSeconds);
            }
        }
        txtGameType.text = GamePlayBase<GamePlayXitoManager>.Instance.game_type + " cây";
        if (model.alldata.totalBetting > 0)
        {
            StartCoroutine(CalculateChip(null, model.alldata.totalBetting, false));
        }
    }

    /// <summary>
    /// Writes the new balance to every visible seat with this username. The scan ends early only
    /// after updating the local user's seat.
    /// </summary>
    public void UpdateMoneyXiTo(string userName, long money)
    {
        foreach (PlayerViewTLMN player in playerView)
        {
            if (player.btnInfo.isActiveAndEnabled)
            {
                if (player.player.playerInfo.username.Equals(userName))
                {
                    player.player.playerInfo.money = money;
                    player.txtMoney.text = Utility.Convert.ChipToK(money);
                    if (player.player.playerInfo.username.Equals(Singleton<GameManager>.Instance.userInfo.username))
                    {
                        break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Updates only the pot and call labels and leaves the chip piles as they are.
    /// </summary>
    public void UpdateAllBetting(long total, long call)
    {
        txtMoneyCall.text = Utility.Convert.Chip(call);
        txtTotalMoney.text = Utility.Convert.Chip(total);
    }

    /// <summary>
    /// In round 2 each player's first public card is revealed through ShowCardOpen. After that, the
    /// action badges are cleared on every occupied seat, except where the fold or all-in marker is
    /// showing so that those stay up.
    /// </summary>
    public void HandChangeState(ActionGameXiToModel model)
    {
        if (model.allData.currentRound == 2)
        {
            foreach (PlayerModel p in model.allData.players)
            {
                if (p.publicCards != null && p.publicCards.Length > 0)
                {
                    ShowCardOpen(p.userName, p.publicCards.Bytes[0]);
                }
            }
        }

        for (int i = 0; i < playerViewXito.Length; i++)
        {
            if (playerViewXito[i].btnInfo.gameObject.activeInHierarchy && playerViewXito[i].player != null)
            {
                if (!playerViewXito[i].objUpBo.activeSelf && !playerViewXito[i].objChoiTatTay.activeSelf)
                    playerViewXito[i].DeActiveAllObject();
            }
        }
    }

    /// <summary>
    /// Moves the turn to userName. It marks inTurn and runs the countdown only on that seat, and
    /// stops it elsewhere. The ms time is truncated to whole seconds, so 9500 becomes 9. It indexes
    /// playerView and playerViewXito with the same i, so the two arrays must list the seats in the
    /// same order.
    /// </summary>
    public void HandChangeTurn(string userName, long time, byte[] allowedActions)
    {
        for (int i = 0; i < playerView.Length; i++)
        {
            if (playerView[i].btnInfo.gameObject.activeInHierarchy && playerView[i].player != null)
            {
                if (playerView[i].player.playerInfo.username == userName)
                {
                    playerView[i].player.inTurn = true;
                    playerView[i].StartCountDown((int)TimeSpan.FromMilliseconds(time).TotalSeconds, 0);
                    playerViewXito[i].DeActiveAllObject();
                }
                else
                {
                    playerView[i].player.inTurn = false;
                    playerView[i].StopCountDown();
                }
            }
        }

        if (userName.Equals(Singleton<GameManager>.Instance.userInfo.username))
        {
            // With a list of allowed actions, only the listed buttons are enabled. A null list
            // enables every button, and any other player's turn disables them all.
            if (allowedActions != null)
            {
                SetEnableButton(false);
                for (int i = 0; i < allowedActions.Length; i++)
                {
                    allButtonBettings[allowedActions[i]].interactable = true;
                }
            }
            else
            {
                SetEnableButton(true);
            }

        }
        else
        {
            SetEnableButton(false);
        }
    }

    /// <summary>
    /// Matches only seats that are visible and occupied, and returns the first one found or null.
    /// </summary>
    public PlayerViewXito FindPlayerViewXiTo(string username)
    {
        for (int i = 0; i < playerViewXito.Length; i++)
        {
            if (playerViewXito[i].btnInfo.gameObject.activeInHierarchy && playerViewXito[i].player != null)
            {
                if (playerViewXito[i].player.playerInfo.username == username)
                {
                    return playerViewXito[i];
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Clears the seat of a player who left. It hides the seat, its result, badges, countdown and
    /// money change, destroys the card objects and empties the card list, then calls PlayerUp and
    /// plays the leave sound. Like HandChangeTurn, it assumes playerView and playerViewXito are
    /// parallel.
    /// </summary>
    public override void RemoveSlot(IPlayer player)
    {
        for (int i = 0; i < playerView.Length; i++)
        {
            if (playerViewXito[i].btnInfo.isActiveAndEnabled && playerViewXito[i].player.playerInfo.username == player.playerInfo.username)
            {
                var pBase = playerViewXito[i];
                pBase.btnInfo.gameObject.SetActive(false);
                pBase.resultFinish.SetActive(false);
                pBase.DeActiveAllObject();
                pBase.StopCountDown();
                pBase.objMoneyExchange.SetActive(false);
                if (pBase.player != null)
                {
                    pBase.player.inTurn = false;
                    foreach (ICard c in pBase.player.playerCards)
                    {
                        if (c != null && c.gameObj != null)
                        {
                            c.gameObj.SetActive(false);
                            Destroy(c.gameObj);
                        }
                    }
                    pBase.player.playerCards.Clear();
                }
                pBase.PlayerUp();
                Singleton<AudioManager>.Instance.PlaySound(AudioManager.SoundEfectCard.PLAYER_LEAVE_ROOM);
            }
        }
    }

    /// <summary>
    /// Seats a player at index mSide - 1, so side 1 uses seat 0. It shows the seat, hides the
    /// invite button, fills the seat and marks the master. For a player joining mid-hand, it then
    /// replays the last action from the snapshot.
    /// </summary>
    public void AddSlot(IPlayer player, PlayerModel playerModel, UpdateDataXiToModel model)
    {
        var pView = playerViewXito[(int)player.mSide - 1];
        pView.btnInfo.gameObject.SetActive(true);
        if (pView.btnInvite != null)
        {
            pView.btnInvite.gameObject.SetActive(false);
        }
        pView.SetData(player);
        if (player.isMaster)
        {
            UpdateMaster(player);
        }
        if (playerModel != null)
        {
            switch ((ActionGameXiTo)playerModel.lastAction)
            {
                // BET restores the turn timer and allowed buttons only while that player is still
                // in the playing state and actions are given.
                case ActionGameXiTo.BET:
                    if (model.data.allowedActions != null && playerModel.state == (byte)ECauBinh3State.STATE_CHOING)
                    {
                        HandChangeTurn(playerModel.userName, model.data.time, model.data.allowedActions.Bytes);
                    }
                    break;
                case ActionGameXiTo.ALL_IN:
                case ActionGameXiTo.CALL:
                case ActionGameXiTo.CHECK:
                case ActionGameXiTo.FOLD:
                case ActionGameXiTo.BET_1_2:
                case ActionGameXiTo.BET_1_4:
                case ActionGameXiTo.BET_X2:
                    // The other actions replay as a bet animation using the snapshot's money and
                    // pot. Any unlisted action value replays nothing.
                    StartCoroutine(OnPlayerBet(playerModel.userName, model.data.money, playerModel.lastAction, model.alldata.totalBetting));
                    break;
            }
        }
        Singleton<AudioManager>.Instance.PlaySound(AudioManager.SoundEfectCard.PLAYER_JOIN_ROOM);
    }
}
