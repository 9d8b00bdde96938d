using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Click handler that parses its GameObject name as a request index, so the name must be an
/// integer, and then accepts that single request.
/// </summary>
public class RequestListener : MonoBehaviour
{
    public void OnItemClicked()
    {
        var id = int.Parse(gameObject.name);

        Debug.Log("Cliccato id: " + id + " nome: " + RequestsScrollview.Instance.data[id].name);
        UiController.Instance.AcceptSingleRequests(id);
    }
}
