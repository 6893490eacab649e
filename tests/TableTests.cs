/*
 * Logs in as me at table 12 before each test and empties NetworkEngine.sfs.Received, so the tests
 * see only what they cause; Dispose destroys the view so the next login builds a new one. Play
 * passes each line to Table.Run in order, and the helpers read back what seats, labels, cards and
 * chip stacks show. Card ids follow the rank times four plus suit rule of the rule tests, and 52
 * shows as a card back.
 */
using System;
using System.Linq;
using Sfs2X;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Each test plays the table as the start does: a fresh scene, server messages through the
// connection, clicks and frames.
public class TableTests : IDisposable
{
    /// <summary>
    /// Seats me at index 0 as master with 50000, the start of most tests.
    /// </summary>
    const string Update = """{"type":"update","gameType":5,"alldata":{"players":[{"userName":"me","money":50000,"isMaster":true}]}}""";
    const string JoinAn = """{"type":"join","userName":"an","money":30000}""";
    /// <summary>
    /// Gives me 51 and 47, and gives an two 52s, which show face down.
    /// </summary>
    const string Deal = """{"type":"deal","allData":{"players":[{"userName":"me","cards":[51,47]},{"userName":"an","cards":[52,52]}]}}""";

    public TableTests()
    {
        // The 12 here is the room the label reads as Bàn 12; clearing Received afterwards keeps
        // the login traffic out of every count below.
        Table.Run("login me 12 100");
        NetworkEngine.sfs.Received.Clear();
    }

    public void Dispose()
    {
        if (Table.view != null) UnityEngine.Object.Destroy(Table.view.gameObject);
    }

    /// <summary>
    /// Each line is a server message in JSON or a command: click a named object, wait some seconds,
    /// or confirm the dialog.
    /// </summary>
    static void Play(params string[] lines)
    {
        foreach (string line in lines) Table.Run(line);
    }

    static PlayerViewXito Seat(int index) { return Table.view.playerViewXito[index]; }
    static string Label(string name) { return Table.Find(name).GetComponent<Text>().text; }
    static string Sprite(GameObject obj) { return obj.GetComponent<Image>().sprite.name; }
    static Color Colour(GameObject obj) { return obj.GetComponent<Image>().color; }
    static GameObject Card(PlayerViewXito seat, int index) { return seat.portCard.transform.GetChild(index).gameObject; }
    static int[] Chips(Transform[] stacks) { return stacks.Select(s => s.childCount).ToArray(); }

    static bool[] BetButtons()
    {
        GamePlayXitoView v = Table.view;
        // Listed in action order: the bet button test shows that the button at index i sends
        // action i.
        return new[] { v.btnNhuong, v.btnTo, v.btnTheo, v.btnTo14, v.btnTo12, v.btnToX2, v.btnToTatCa, v.btnUpBo }.Select(b => b.interactable).ToArray();
    }

    static string Bet(string user, int action, int money, int playerMoney, int total)
    {
        // callBetting repeats money, so each bet also sets the call amount shown.
        return $$"""{"type":"bet","userName":"{{user}}","action":{{action}},"money":{{money}},"playerMoney":{{playerMoney}},"totalBetting":{{total}},"callBetting":{{money}}}""";
    }

    [Fact]
    public void OpeningTheTableShowsTheRoomWithTheBetButtonsOffAndListens()
    {
        Assert.Equal("Bàn 12", Label("lblRoomId"));
        Assert.All(BetButtons(), Assert.False);
        Play(Update);
        Assert.Equal("me", Seat(0).txtName.text);
    }

    [Fact]
    public void APlayerJoinsASeatAndLeavesItEmpty()
    {
        Play(Update, JoinAn);
        Assert.True(Seat(1).btnInfo.gameObject.activeSelf);
        Assert.Equal(new[] { "an", "30K" }, new[] { Seat(1).txtName.text, Seat(1).txtMoney.text });
        Assert.True(Seat(0).objMaster.activeSelf);
        Assert.False(Seat(1).objMaster.activeSelf);

        Play("""{"type":"leave","userName":"an"}""");
        Assert.False(Seat(1).btnInfo.gameObject.activeSelf);
        Assert.True(Seat(1).btnInvite.gameObject.activeSelf);
        Assert.Equal("", Seat(1).txtName.text);
        Assert.Null(GamePlayBase<GamePlayXitoManager>.Instance.FindPlayer("an"));
    }

    [Fact]
    public void TheUpdateOnJoiningATableInPlayShowsItAsItStands()
    {
        // Times are in milliseconds, so 90000 shows as 90 on the clock and on me's countdown;
        // allowedActions 2 and 7 turn on only the third and last buttons, and an's lastAction 2
        // shows the CALL marker.
        Play("""{"type":"update","gameType":7,"data":{"gameState":1,"time":90000,"allowedActions":[2,7]},"alldata":{"callBetting":100,"totalBetting":345,"players":[{"userName":"me","money":50000,"state":1},{"userName":"an","money":30000,"lastAction":2}]}}""");
        Assert.Equal("Mức cược 100", Label("lblBetRoom"));
        Assert.Equal(new[] { "100", "345", "7 cây" }, new[] { Label("txtMoneyCall"), Label("txtTotalMoney"), Label("txtGameType") });
        Assert.Equal("90", Label("lblTimeStart"));
        Assert.True(Seat(1).objTypeBettings[(int)ActionGameXiTo.CALL].activeSelf);
        Assert.Equal("90", Seat(0).txtCountDown.text);
        Assert.Equal(new[] { false, false, true, false, false, false, false, true }, BetButtons());
        // After a second, the pot of 345 stands as 5, 4, 3 and 0 chips in the four stacks.
        Play("wait 1");
        Assert.Equal(new[] { 5, 4, 3, 0 }, Chips(Table.view.typeChips));
    }

    [Fact]
    public void TheDealPutsCardsUnderEachSeatAndOffersTheLocalOnesToChoose()
    {
        // Cards 51 and 50 are both rank 12, so the hand rates as a pair, Chi/Doi, and the choosing
        // panel opens at full size with both cards.
        Play(Update, JoinAn, """{"type":"deal","allData":{"players":[{"userName":"me","cards":[51,50]},{"userName":"an","cards":[52,52]}]}}""");
        Assert.Equal(new[] { "Cards/51", "Cards/50" }, new[] { Sprite(Card(Seat(0), 0)), Sprite(Card(Seat(0), 1)) });
        Assert.Equal("Cards/back", Sprite(Card(Seat(1), 1)));
        Assert.Equal(1f, Table.view.choseCards.parent.localScale.x);
        Assert.Equal(2, Table.view.choseCards.childCount);
        Assert.Equal("Chi/Doi", Table.view.resultCards.sprite.name);
        Assert.False(Table.view.btnStart.gameObject.activeSelf);
    }

    [Fact]
    public void ChoosingACardAsksToOpenItAndRoundTwoTurnsTheOthers()
    {
        // Clicking the second card, 47, sends the open request; the server's echo that follows is
        // what changes the seat.
        Play(Update, JoinAn, Deal, "click choseCards/1");
        Assert.Equal("""1 {"type":"open","card":47}""", NetworkEngine.sfs.Received.Single());

        // The echo hides the chooser, puts 47 in slot 1 at x 35, and dims the other card.
        Play("""{"type":"open","userName":"me","card":47}""");
        Assert.Equal(0f, Table.view.choseCards.parent.localScale.x);
        GameObject opened = Card(Seat(0), 1), other = Card(Seat(0), 0);
        Assert.Equal(new[] { "Cards/47", "Cards/51" }, new[] { Sprite(opened), Sprite(other) });
        Assert.Equal(new[] { 35f, 0f }, new[] { opened.transform.localPosition.x, other.transform.localPosition.x });
        Assert.Equal(new Color(0.7f, 0.7f, 0.7f), Colour(other));

        Play("""{"type":"state","allData":{"currentRound":2,"players":[{"userName":"an","publicCards":[40]}]}}""");
        Assert.Equal("Cards/40", Sprite(Card(Seat(1), 1)));
    }

    [Fact]
    public void TheTurnTurnsOnOnlyTheAllowedButtonsOfTheLocalUser()
    {
        // The local user's turn enables only the allowed actions, 2 and 7, and 15000 ms shows as
        // 15.
        Play(Update, JoinAn, """{"type":"turn","userName":"me","time":15000,"allowedActions":[2,7]}""");
        Assert.Equal(new[] { false, false, true, false, false, false, false, true }, BetButtons());
        Assert.Equal("15", Seat(0).txtCountDown.text);

        // Another player's turn turns every button off and moves the countdown to that seat.
        Play("""{"type":"turn","userName":"an","time":15000,"allowedActions":[2,7]}""");
        Assert.All(BetButtons(), Assert.False);
        Assert.False(Seat(0).txtCountDown.gameObject.activeSelf);
        Assert.True(Seat(1).txtCountDown.gameObject.activeSelf);

        Play("""{"type":"turn","userName":"me","time":15000}""");
        Assert.All(BetButtons(), Assert.True);
    }

    [Fact]
    public void EachBetButtonSendsItsOwnActionAndAButtonThatIsOffSendsNothing()
    {
        Play(Update, """{"type":"turn","userName":"me","time":15000}""");
        string[] buttons = { "btnNhuong", "btnTo", "btnTheo", "btnTo14", "btnTo12", "btnToX2", "btnToTatCa", "btnUpBo" };
        // Clicks go in action order, so Received must read actions 0 to 7.
        foreach (string button in buttons) Play("click " + button);
        Assert.Equal(Enumerable.Range(0, 8).Select(a => "1 {\"type\":\"bet\",\"action\":" + a + "}"), NetworkEngine.sfs.Received);

        // During an's turn btnTo is off, so its click must add nothing to the eight messages
        // already sent.
        Play(JoinAn, """{"type":"turn","userName":"an","time":15000}""", "click btnTo");
        Assert.Equal(8, NetworkEngine.sfs.Received.Count);
    }

    [Fact]
    public void ABetMovesChipsToThePotAndShowsTheAction()
    {
        // A quarter bet, action 3, of 345 leaves 49655, shown as 49.6K, so the figure is cut
        // rather than rounded; after two seconds the pot holds 5, 4 and 3 chips.
        Play(Update, JoinAn, Deal, Bet("me", 3, 345, 49655, 345), "wait 2");
        Assert.Equal(new[] { 5, 4, 3, 0 }, Chips(Table.view.typeChips));
        Assert.Equal(new[] { "49.6K", "345", "345" }, new[] { Seat(0).txtMoney.text, Label("txtTotalMoney"), Label("txtMoneyCall") });
        Assert.True(Seat(0).objTypeBettings[(int)ActionGameXiTo.BET_1_4].activeSelf);

        // an's bet takes all 30000 and leaves 0, so the all-in marker shows instead of the
        // quarter-bet one; the bet from ghost, who has no seat, must not stop the table.
        Play(Bet("an", 3, 30000, 0, 30345), Bet("ghost", 7, 0, 0, 30345), "wait 2");
        Assert.True(Seat(1).objChoiTatTay.activeSelf);
        Assert.False(Seat(1).objTypeBettings[(int)ActionGameXiTo.BET_1_4].activeSelf);

        // Both players fold with action 7: me's cards dim and the fold marker shows.
        Play(Bet("me", 7, 0, 49655, 30345), Bet("an", 7, 0, 0, 30345));
        Assert.Equal(new Color(0.7f, 0.7f, 0.7f), Colour(Card(Seat(0), 1)));
        Assert.Equal("Cards/back", Sprite(Card(Seat(1), 0)));
        Assert.True(Seat(0).objUpBo.activeSelf);
    }

    [Fact]
    public void ARoundChangeClearsTheMarkersButFoldAndAllIn()
    {
        Play(Update, JoinAn, """{"type":"join","userName":"binh","money":20000}""");
        // me calls, an folds and binh goes all in with 0 left.
        Play(Bet("me", 2, 0, 50000, 0), Bet("an", 7, 0, 30000, 0), Bet("binh", 6, 0, 0, 0));
        Play("""{"type":"state","allData":{"currentRound":3}}""");
        Assert.False(Seat(0).objTypeBettings[(int)ActionGameXiTo.CALL].activeSelf);
        Assert.True(Seat(1).objUpBo.activeSelf);
        Assert.True(Seat(2).objChoiTatTay.activeSelf);
    }

    /// <summary>
    /// an's 8, 9 and 10 are all rank 2, a three of a kind shown as Sám and the best hand; me's 51,
    /// 47 and 30 are only a high card, and only bestCards 51 stays bright.
    /// </summary>
    const string Finish = """{"type":"finish","data":{"players":[{"userName":"me","cards":[51,47,30],"bestCards":[51],"moneyExchange":-500},{"userName":"an","cards":[8,9,10],"bestCards":[8,9,10],"moneyExchange":500,"isBest":true}]}}""";

    const string DealThree = """{"type":"deal","allData":{"players":[{"userName":"me","cards":[51,47,30]},{"userName":"an","cards":[52,52,10]}]}}""";

    [Fact]
    public void TheFinishShowsTheHandsTheResultsAndTheWinner()
    {
        Play(Update, JoinAn, DealThree);
        // Waiting 1.1 seconds lets the finish show its results before the asserts.
        Play(Finish, "wait 1.1");
        Assert.True(Table.view.objFinishGame.activeSelf);
        Assert.Equal(new[] { "Cards/8", "Cards/9", "Cards/10" }, Enumerable.Range(0, 3).Select(i => Sprite(Card(Seat(1), i))));
        Assert.Equal(new[] { Color.white, new Color(0.7f, 0.7f, 0.7f) }, new[] { Colour(Card(Seat(0), 0)), Colour(Card(Seat(0), 2)) });
        Assert.Equal("Mậu thầu", Seat(0).resultFinish.GetComponent<Text>().text);
        Assert.Equal(new[] { "-500", "+500" }, new[] { Seat(0), Seat(1) }.Select(s => s.objMoneyExchange.GetComponent<Text>().text));
        Assert.True(Seat(1).iconResult[0].gameObject.activeSelf);
        Assert.Equal(new[] { 0, 0, 5, 0 }, Chips(Seat(1).typeChips));
        Assert.True(Table.view.showCards.gameObject.activeSelf);
        Assert.Equal("Sám", Table.view.txtHighestCards.GetComponent<Text>().text);
        Assert.Equal(4, Table.view.showCards.childCount);
    }

    [Fact]
    public void TheFinishWithFewerCardsThanShownStillShowsTheWinner()
    {
        // me's hand is cut to two cards while three were dealt; the winner's +500 must still show.
        Play(Update, JoinAn, DealThree, Finish.Replace("[51,47,30]", "[51,47]"), "wait 1.1");
        Assert.Equal("+500", Seat(1).objMoneyExchange.GetComponent<Text>().text);
    }

    [Fact]
    public void RestartClearsTheHand()
    {
        Play(Update, JoinAn, Deal, Bet("me", 2, 100, 49900, 100), Finish, "wait 1.1", """{"type":"restart"}""");
        Assert.Equal(0, Seat(0).portCard.transform.childCount);
        Assert.Empty(GamePlayBase<GamePlayXitoManager>.Instance.FindPlayer("me").playerCards);
        Assert.False(Table.view.objFinishGame.activeSelf);
        Assert.Equal("0", Label("txtTotalMoney"));
    }

    [Fact]
    public void TheChatButtonShowsTheChatAndHidesItAgain()
    {
        Play("click btnChat");
        Assert.NotNull(Table.Find("chat"));
        Play("click btnChat");
        Assert.Null(Table.Find("chat"));
    }

    [Fact]
    public void ConfirmingTheDialogLeavesTheTable()
    {
        // Confirming sends leave for room 12 and drops the view and the players; a later join then
        // seats nobody.
        Play(Update, "confirm");
        Assert.Equal("leave 12", NetworkEngine.sfs.Received.Single());
        Assert.True(Table.view == null);
        Assert.Empty(GamePlayBase<GamePlayXitoManager>.Instance.players);
        Play(JoinAn);
        Assert.Empty(GamePlayBase<GamePlayXitoManager>.Instance.players);
    }
}
