/*
 * Fills a scroll view with social request rows. SetLayout stacks each available element downward
 * by the number in its name. SetItem writes a row's text, type icon and picture from a
 * SingleRequest, which carries the sender's name, ids, picture reference and a type string
 * compared against its constants. Awake stores the most recently awakened view in the static
 * Instance.
 */
using UnityEngine;
using UnityEngine.UI;

public class RequestsScrollview : AdaptiveScrollView<SingleRequest>
{   
    public static RequestsScrollview Instance;

    void Awake()
    {
        base.Awake ();
        Instance = this;
    }

    public override void SetLayout()
    {
        for(int i = 0; i < availableElements; i++)
        {
            // Element names must parse as integers, because int.Parse throws otherwise. The
            // element named 3 with gridSize 100 lands at y = -330, and the 1.1 factor leaves a
            // tenth of a cell as a gap.
            elements[i].localPosition = new Vector3(0, -int.Parse(elements[i].name) * gridSize * 1.1f , 0);
        }
    }

    public override void SetItem (Transform t, SingleRequest o)
    {
        Debug.Log("SetItem 3");
        // Types are matched exactly and case-sensitively. NONE or any unknown type leaves the
        // row's existing text unchanged.
        if(o.type.Equals(SingleRequest.LIFE_ACCEPTED))
        {
            t.Find("RequestText").GetComponent<Text>().text = o.name + " TI HA INVIATO UNA VITA!\nTOCCA PER AGGIUNGERLA";
        }
        else if(o.type.Equals(SingleRequest.LIFE_REQUEST))
        {
            t.Find("RequestText").GetComponent<Text>().text = o.name + ": MI MANDERESTI UNA VITA?";

        }
        else if(o.type.Equals(SingleRequest.LEVEL_REQUEST))
        {
            t.Find("RequestText").GetComponent<Text>().text = o.name + ": AIUTAMI A SBLOCCARE IL PROSSIMO LIVELLO!";

        }
        else if(o.type.Equals(SingleRequest.LEVEL_ACCEPTED))
        {
            t.Find("RequestText").GetComponent<Text>().text = o.name + " TI HA AIUTATO A SBLOCCARE IL LIVELLO!\nTOCCA PER OTTENERE LA RICHIESTA";

        }

        // The icon groups the four types into life and level. Any other type keeps the sprite
        // already set.
        if(o.type.Equals(SingleRequest.LIFE_ACCEPTED) || o.type.Equals(SingleRequest.LIFE_REQUEST))
        {
            t.Find("Type").GetComponent<Image>().sprite = Manager.Instance.Life;
        }
        else if(o.type.Equals(SingleRequest.LEVEL_ACCEPTED) || o.type.Equals(SingleRequest.LEVEL_REQUEST))
        {
            t.Find("Type").GetComponent<Image>().sprite = Manager.Instance.LevelOn;
        }

        Utils.FillImage(t.Find("Picture").Find("RequestPicture").GetComponent<RawImage>(),o.pic,Manager.Instance.DefaultImage,Manager.Instance);

    }
}

public class SingleRequest
{
    public const string LIFE_REQUEST = "LIFE_REQUEST";
    public const string LIFE_ACCEPTED = "LIFE_ACCEPTED";
    public const string LEVEL_REQUEST = "LEVEL_REQUEST";
    public const string LEVEL_ACCEPTED = "LEVEL_ACCEPTED";
    public const string NONE = "NONE";

    public string name = "AAAAAAAA";
    public string id = string.Empty;
    public int position = -1;

    public string requestID = string.Empty;
    public string pic = string.Empty;
    public string type = NONE;

}
