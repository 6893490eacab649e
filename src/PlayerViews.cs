/*
 * Seat views: the base seat shows a player's name, money, master mark and a per-seat countdown,
 * and the Xì tố seat adds chip stacks, betting markers, result and money-change labels. CountDown
 * is a static coroutine that the table also uses for its start timer, and a caller stops the
 * earlier run before starting a new one, as StartCountDown and ShowStartTime do.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class PlayerViewTLMN : MonoBehaviour
{
    public IPlayer player;
    public Button btnInfo, btnInvite;
    public Text txtName, txtMoney, txtCountDown;
    public GameObject objMaster;

    Coroutine countDown;

    // Shows the seconds left on label, once a second, then hides it.
    public static IEnumerator CountDown(Text label, int seconds)
    {
        label.gameObject.SetActive(true);
        // With zero or fewer seconds, the label is shown and hidden again in the same step.
        for (int left = seconds; left > 0; left--)
        {
            label.text = left.ToString();
            yield return new WaitForSeconds(1f);
        }
        label.gameObject.SetActive(false);
    }

    public void SetData(IPlayer player)
    {
        this.player = player;
        txtName.text = player.playerInfo.username;
        txtMoney.text = Utility.Convert.ChipToK(player.playerInfo.money);
    }

    public void StartCountDown(int seconds, int passed)
    {
        StopCountDown();
        // Example: a 15-second turn with 4 seconds already passed counts down from 11.
        countDown = StartCoroutine(CountDown(txtCountDown, seconds - passed));
    }

    public void StopCountDown()
    {
        if (countDown != null) StopCoroutine(countDown);
        txtCountDown.gameObject.SetActive(false);
    }

    // The seat is left empty.
    public void PlayerUp()
    {
        player = null;
        txtName.text = "";
        txtMoney.text = "";
        objMaster.SetActive(false);
        btnInvite.gameObject.SetActive(true);
    }
}

public class PlayerViewXito : PlayerViewTLMN
{
    public Hashtable hashChips = new Hashtable();
    public Transform[] typeChips;
    public GameObject currentBetting, objChoiTatTay, objUpBo, portCard, resultFinish, objMoneyExchange;
    public GameObject[] objTypeBettings;
    public Image[] iconResult;

    public void DeActiveAllObject()
    {
        if (currentBetting != null) currentBetting.SetActive(false);
        // Clears every marker, including the fold and all-in ones, which in the seats Table builds
        // are entries of this same array.
        foreach (GameObject marker in objTypeBettings) marker.SetActive(false);
        objChoiTatTay.SetActive(false);
        objUpBo.SetActive(false);
    }

    public void ShowMoneyExchange(long money)
    {
        // Positive amounts get a plus and negative ones keep the minus from formatting: 5000 shows
        // "+5.000", -5000 shows "-5.000" and 0 shows "0".
        objMoneyExchange.GetComponent<Text>().text = (money > 0 ? "+" : "") + Utility.Convert.Chip(money);
        objMoneyExchange.SetActive(true);
    }
}

public class ChipInfor : MonoBehaviour
{
    public long chipValue;

    public void SetMoney(long money)
    {
        chipValue = money;
        GetComponentInChildren<Text>().text = Utility.Convert.ChipToK(money);
    }
}
