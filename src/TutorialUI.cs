/*
 * ShowTutorial stores the index and the GameUI, shows this object and calls Continue, which moves
 * currentMessage on by one per call. Past the last message it saves the pref, sets currentIndex to
 * -1 and hides itself. While currentIndex is -1 every Continue call does nothing, so calls from
 * GameUI or BuyPopupUI outside a tutorial have no effect. Index LEVEL_HELP takes its single
 * message from levelHelpMessage instead of the table.
 */
using UnityEngine;
using UnityEngine.UI;

//the in-game tutorials: one message at a time; a tap on continueButton goes on, except for the messages
//marked '*', which wait for a move on the grid, and '>', which wait for a button of the power-up shop
//(GameUI and BuyPopupUI call Continue then). A finished tutorial n is saved as the pref T_n.
public class TutorialUI : MonoBehaviour
{
	/// <summary>
	/// Points at the empty row of MESSAGES; that tutorial shows levelHelpMessage as its only
	/// message.
	/// </summary>
	public const int LEVEL_HELP = 6;
	static readonly string[][] MESSAGES = new string[][]
	{
		new string[] { "Forma parole con le lettere della griglia.", "*Trascina il dito su lettere vicine per formare una parola.", "Le lettere usate spariscono.", "In alto vedi quante lettere devi ancora usare.", "Ogni parola costa una mossa.", "*Ora forma un'altra parola." },
		new string[] { "*Usa le lettere sulla gelatina per farla scoppiare.", "Scoppia tutte le gelatine per vincere." },
		new string[] { "In questo livello devi completare la frase.", "*Forma una parola con una lettera della frase.", "La lettera trovata appare nella frase.", "*Continua fino a completare la frase." },
		new string[] { "Fai arrivare il personaggio alla porta.", "*Usa le lettere sotto il personaggio per farlo scendere.", "Puoi anche inclinare il telefono.", "*Fallo scendere ancora.", "*Fallo arrivare alla porta per vincere." },
		new string[] { "Le parole lunghe riempiono la barra del bonus.", "*Forma una parola lunga.", "*Forma un'altra parola.", "Con la barra piena appare una lettera speciale.", "*Usa la lettera speciale per farla esplodere." },
		new string[] { "Attento alle bombe!", "Ogni parola fa scendere il contatore delle bombe.", "*Usa la bomba in una parola prima che esploda." },
		new string[0],
		new string[] { "Ecco il martello!", "Il primo è in regalo.", ">Tocca il martello in basso.", ">Tocca Utilizza.", "*Tocca una lettera per romperla." },
		new string[] { "Ecco il raddoppio!", "Il primo è in regalo.", ">Tocca il raddoppio in basso.", ">Tocca Utilizza.", "Il raddoppio ti fa usare una lettera due volte.", "*Tocca una lettera e usala due volte in una parola." },
		new string[] { "Ecco la bomba!", "La prima è in regalo.", ">Tocca la bomba in basso.", ">Tocca Utilizza.", "*Tocca una lettera per farla esplodere." },
		new string[] { "I sassi si rompono con le parole accanto.", "*Forma una parola accanto a un sasso." },
		new string[] { "Le lettere col lucchetto non si possono usare.", "*Forma una parola per aprire i lucchetti.", "Alla parola dopo si richiudono.", "*Usa una lettera aperta prima che si richiuda." },
	};

	public Text messageText;
	public GameObject continueButton;
	public GameObject videoButton;
	[HideInInspector] public int currentIndex = -1;
	[HideInInspector] public int currentMessage;
	[HideInInspector] public string helpVideoURL = string.Empty;
	[HideInInspector] public string levelHelpMessage = string.Empty;
	//keeps GameStartUI from giving the grid back while a tutorial is up
	[HideInInspector] public bool lockOnGameStartGridEnable;
	GameUI gameUI;

	public void ShowTutorial(int index, GameUI gameUI)
	{
		this.gameUI = gameUI;
		currentIndex = index;
		// Set to -1 so that the pre-increment in Continue shows message 0 first.
		currentMessage = -1;
		lockOnGameStartGridEnable = true;
		gameObject.SetActive(true);
		Continue();
	}

	public void Continue()
	{
		if (currentIndex < 0)
			return;
		string[] messages = currentIndex == LEVEL_HELP ? new string[] { levelHelpMessage } : MESSAGES[currentIndex];
		// E.g. tutorial 1 has two messages: the calls that show 0 and 1 leave it up, and the third
		// makes currentMessage 2, which ends it.
		if (++currentMessage >= messages.Length)
		{
			BetterPrefs.SetBool("T_" + currentIndex, true, true);
			currentIndex = -1;
			lockOnGameStartGridEnable = false;
			gameObject.SetActive(false);
			// The grid gets its input back when a tutorial ends, whatever marker its last message
			// had.
			EnableGrid(true);
			return;
		}
		string message = messages[currentMessage];
		bool waits = message.StartsWith("*") || message.StartsWith(">");
		messageText.text = waits ? message.Substring(1) : message;
		continueButton.SetActive(!waits);
		// The video button appears only in the level-help tutorial, and only when a URL is set.
		videoButton.SetActive(currentIndex == LEVEL_HELP && !string.IsNullOrEmpty(helpVideoURL));
		// Grid input is on only for '*' steps; plain messages and '>' steps, which wait for a shop
		// button, leave the grid disabled.
		EnableGrid(message.StartsWith("*"));
	}

	public void OpenHelpVideo()
	{
		Application.OpenURL(helpVideoURL);
	}

	void EnableGrid(bool enable)
	{
		// Before the first ShowTutorial gameUI is null, and grid changes are skipped.
		if (gameUI != null && gameUI.grid != null)
			gameUI.grid.EnableInput(enable);
	}
}
