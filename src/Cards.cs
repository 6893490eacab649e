using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

// Card id 0..51: rank = id / 4 (0 is the 2, 12 the ace), suit = id % 4; 52 is a card the user may not see.
public interface ICard
{
    byte cardId { get; set; }
    GameObject gameObj { get; set; }
    void InitCard(byte id, ESide side);
    void OnInstanceCard(GameObject prefab, Transform parent, Vector3 position, Vector3 scale, Quaternion rotation);
    void OnMoveCard(Transform parent, Vector3 position, float time, float delay, int index);
    void OnShowCard(Vector3 position, Vector3 eulerAngles, float scale, float delay, byte id);
    void OnDisCard(int index, Vector3 position, int count);
    void ChangeState(CardState state);
}

public class TLMNCard : ICard
{
    // The width of a card's slot in a row.
    public const float KHOANG_CACH = 35f;

    public byte cardId { get; set; }
    public GameObject gameObj { get; set; }

    public void InitCard(byte id, ESide side)
    {
        cardId = id;
    }

    public void OnInstanceCard(GameObject prefab, Transform parent, Vector3 position, Vector3 scale, Quaternion rotation)
    {
        gameObj = Object.Instantiate(prefab, parent);
        gameObj.transform.position = position;
        gameObj.transform.localScale = scale;
        gameObj.transform.rotation = rotation;
        gameObj.GetComponent<CardTexture>().SetCard(cardId);
    }

    // Moves the card to slot index of the row that starts at position, face up.
    public void OnMoveCard(Transform parent, Vector3 position, float time, float delay, int index)
    {
        gameObj.transform.SetParent(parent);
        gameObj.transform.rotation = Quaternion.identity;
        iTween.MoveTo(gameObj, iTween.Hash("x", position.x + index * KHOANG_CACH, "y", position.y, "z", position.z, "time", time, "delay", delay));
    }

    public void OnShowCard(Vector3 position, Vector3 eulerAngles, float scale, float delay, byte id)
    {
        cardId = id;
        gameObj.transform.localPosition = position;
        gameObj.transform.eulerAngles = eulerAngles;
        gameObj.GetComponent<CardTexture>().SetCard(id);
    }

    // Slot index of a row of count cards centred on position.
    public void OnDisCard(int index, Vector3 position, int count)
    {
        gameObj.transform.position = position + new Vector3((index - (count - 1) / 2f) * KHOANG_CACH, 0, 0);
    }

    public void ChangeState(CardState state)
    {
        gameObj.GetComponent<CardTexture>().DisibleClickCard = state == CardState.DisCard;
    }
}

public class XiToCard : TLMNCard
{
}

public class CardTexture : MonoBehaviour, IPointerClickHandler
{
    public bool DisibleClickCard;
    byte cardId;

    public void SetCard(byte id)
    {
        cardId = id;
        GetComponent<Image>().sprite = Resources.Load<Sprite>("Cards/" + (id == 52 ? "back" : id.ToString()));
    }

    public IEnumerator FaceDownCard()
    {
        GetComponent<Image>().sprite = Resources.Load<Sprite>("Cards/back");
        yield break;
    }

    // A click asks the server to open this card.
    public void OnPointerClick(PointerEventData eventData)
    {
        if (!DisibleClickCard) NetworkEngine.SendGamePlayExtensionRequest(new OpenCardRequestXiTo(cardId));
    }
}
