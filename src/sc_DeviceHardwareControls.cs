/*
 * Polls each frame for Escape, which Unity raises for the Android back button, and routes it by
 * the Inspector-set scene value. On the menu it fires triggers on the shared graphics animator; in
 * play it closes the first open popup or else opens the pause menu. Every panel field must be
 * assigned, since each is read on every press in the game scene.
 */
using UnityEngine;

public class sc_DeviceHardwareControls : MonoBehaviour
{
	public enum Scene
	{
		Menu,
		Game}
		;

	public Scene scene;
	public SettingsManager settingsPanel;
	public PauseUI pauseUI;
	public GameEndUI gameEndUI;
	public MovesOverUI movesOverUI;
	public BuyPopupUI buyPopupUI;
	public BuyCoinsPopupManager coinsPanel;
	public BuyCoinsPopupManager lifesPanel;

	public HomeUiManager homeUI;
	public UiController uiController;
	public LevelPopupUI levelPopup;

	void Start ()
	{
	
	}

	void Update ()
	{
		if (Input.GetKeyDown (KeyCode.Escape)) {

			switch (scene) {

			case Scene.Menu:

				// In the Idle state on layer 0 the press opens settings; in any other state it
				// sends back.
				if (UiController.Instance.GraphicsAnimator.IsCurrentState ("Idle", 0)) {
					UiController.Instance.GraphicsAnimator.SetTrigger ("SettingsPressed");
				} else {
					UiController.Instance.GraphicsAnimator.SetTrigger ("BackPressed");

				}

				break;

			case Scene.Game:
					
                bool isAnyPanelOpen =false;
               
                // An open moves-over panel also counts, keeping the pause menu from opening.
                isAnyPanelOpen = settingsPanel.gameObject.activeSelf ||
                    gameEndUI.gameObject.activeSelf ||
                    movesOverUI.gameObject.activeSelf ||
                    buyPopupUI.gameObject.activeSelf ||
                    coinsPanel.gameObject.activeSelf ||
                    lifesPanel.gameObject.activeSelf;
              
                if (isAnyPanelOpen) {
                    
                    // One press closes only the first active panel in this order.
                    if (settingsPanel.gameObject.activeSelf) {
               			settingsPanel.gameObject.GetComponent<SettingsManager> ().ClosePauseMenu (true);
                    }  else if (gameEndUI.gameObject.activeSelf) {
						gameEndUI.GoToHomeNoNumber ();
                    } else if (buyPopupUI.gameObject.activeSelf ) {
						buyPopupUI.ClosePowerUpWindow ();
                    } else if (coinsPanel.gameObject.activeSelf ) {
						coinsPanel.ClosePauseMenu ();
                    } else if (lifesPanel.gameObject.activeSelf) {
						lifesPanel.ClosePauseMenu ();
                    }
                } else {
                    pauseUI.Button_Back ();
                }
                break;
            }
        }
    }
}
