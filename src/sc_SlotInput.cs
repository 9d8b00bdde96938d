/*
 * Turns mouse input on one grid slot into gameplay actions or level-editor edits. While the left
 * button is held over an active grid, OnMouseOver either grows or backtracks the shared
 * selectedSlots path in step with WordBuffer. In a powerup press mode it instead applies the
 * hammer, bomb or double-letter powerup once and switches to WaitingRelease. Both selectedSlots
 * and currentPressMode are static, so every slot's input component works on the same path and
 * mode. When editMode is on, OnMouseDown cycles the slot's type, its spawning tile or the grid's
 * border respawners, following the editor's current mode.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// One component per slot. Gameplay input reads slot and its parentGrid, and editor input also
/// reads editor, which OnMouseDown dereferences without a null check whenever editMode is true.
/// </summary>
public class sc_SlotInput : MonoBehaviour {
	//connessioni
	public sc_Slot slot;

	//editor
	public bool editMode;
	[HideInInspector]
	public sc_LevelEditor editor;

	//gameplay
	public static PressMode currentPressMode;

	//parole
	public enum PressMode {Normal,WaitingRelease,Powerup_Hammer,PowerUp_Bomb,PowerUp_X2};
	/// <summary>
	/// The current drag path in selection order, shared by every slot. Each entry's character has
	/// been pushed to WordBuffer, so the list and the buffer must grow and shrink together. A
	/// DoubleLetter slot may appear in it twice.
	/// </summary>
	public static List<sc_Slot> selectedSlots = new List<sc_Slot>();

	//editor parameters
	private sc_Slot editor_lastClickedSlot;
	/// <summary>
	/// Counts editor clicks in Respawners mode; modulo 4 it picks which border side's respawner a
	/// click toggles.
	/// </summary>
	private static int ClickCount_respawners = 0;


	void Start(){
	}

	/// <summary>
	/// Runs every frame the pointer stays over this slot's collider, so with the button held the
	/// same slot is seen many times. The Contains and neighbour tests below keep repeat frames from
	/// adding it again.
	/// </summary>
	void OnMouseOver(){
		if(!editMode){
			if(slot != null && slot.parentGrid != null && slot.parentGrid.currentStatus == sc_Grid.Status.Active && this.enabled){
				if(Input.GetMouseButton(0) && slot != null){
					// Any held press on an active grid resets the grid's hint timer.
					slot.parentGrid.timer_hint = 0;

					if(currentPressMode == PressMode.Normal){
						if(slot.Tile != null && Rules.IsSelectable(slot.Tile)){

							// first stays true unless slot already appears at least twice in the
							// path; the loop stops once q passes 1. E.g. with DoubleLetter D and
							// path [D, B], q = 1, so D may follow B once more; with [D, B, D], q =
							// 2 and D is blocked.
							bool first = true;
							if(slot.Tile.tileType == sc_Tile.TileType.DoubleLetter){
								int i = 0;
								int q = 0;
								while(first && i < selectedSlots.Count){
									if(selectedSlots[i] == slot){
										q++;
									}
									if(q > 1){
										first = false;
									}
									i++;
								}
							}

							//connessione.. aggiungo solo se e' connesso a quello precedente
							if(selectedSlots.Count == 0 || (!selectedSlots.Contains(slot) || ((slot.Tile.tileType==sc_Tile.TileType.DoubleLetter) && first) ) && slot.isNeighbourOf(selectedSlots[selectedSlots.Count-1])){
								// Reached when the path is empty, or when slot is a neighbour of
								// the last entry and is either new to the path or a DoubleLetter
								// that first still allows. Because && binds tighter than ||, the
								// neighbour test applies only to a non-empty path.
								selectedSlots.Add(slot);
								// The clip name takes the path length as its suffix, capped at 11:
								// the 3rd tile plays suffix 3, the 15th plays 11.
								SoundsManager.PlayEffect(SoundsDictionary.TILE_SELECTION + Mathf.Min(selectedSlots.Count, 11).ToString());
								WordBuffer.AddCharacter(slot.Tile.Character);

								// Plain tiles get the pressed background, xploders get their own
								// pressed sprite, and DoubleLetter tiles keep their look.
								if(slot.Tile.tileType != sc_Tile.TileType.LineXploder){
									if(slot.Tile.tileType != sc_Tile.TileType.DoubleLetter){
										slot.Tile.ChangeTileColor(Color.white);
										slot.Tile.ChangeTileSprite(sc_Tile.SPRITENAME_TILEBACKGROUND_PRESSED);
									}
								}else{
									slot.Tile.ChangeTileColor(Color.white);
									slot.Tile.ChangeTileSprite(sc_Tile.SPRITENAME_TILEBACKGROUND_XPLODER_PRESSED);
								}
								// The new tile's select animation gets its path position. The
								// previous tile then plays its deselect animation and shows a link
								// line pointing to this slot.
								slot.Tile.AnimationSelect(selectedSlots.Count);

								//faccio animazione dezoom alla tile precedente
								if(selectedSlots.Count >= 2)
									selectedSlots[selectedSlots.Count-2].Tile.AnimationDeselect();

								//dico allo slot precedente di accendere la luce giusta
								if(selectedSlots.Count >= 2)
									selectedSlots[selectedSlots.Count-2].ShowLink(selectedSlots[selectedSlots.Count-2].GetDirectionTo(slot),ColorDictionary.LINK_LINE_COLOR);

								//controlla se l'elemento aggiunto e' linee xploder, in tal caso svolgi azioni
								if(slot.Tile.tileType == sc_Tile.TileType.LineXploder){
									// Recomputes xploder highlighting once an xploder joins the
									// path.
									slot.parentGrid.HighlightXploderLines();
								}
							}else{
								//controllo se sto tornando indietro... se e' cosi tolgo e basta...
								//controllo che il buffer non sia vuoto

								if(selectedSlots.Count >= 2 && selectedSlots[selectedSlots.Count-2] == slot){
									// Hovering the second-to-last slot means the drag went back
									// one step, so the last letter and the last path entry are
									// removed. Count >= 2 leaves at least one entry after
									// RemoveAt, which keeps the HideLink call on the new last
									// entry in range.
									WordBuffer.Backspace();

									//controllo se ci sono altri elementi con la stessa tile selezionata, se ce ne sono li salvo
									int i=0;
									int q=0;
									// q counts how often the last slot appears in the path. A
									// value above 1 means a DoubleLetter that is still used
									// earlier in the path, so its pressed look is kept.
									while(i<selectedSlots.Count){
										if(selectedSlots[i] == selectedSlots[selectedSlots.Count-1]){
											q++;
										}
										i++;
									}

									//faccio dessaturare l'ultima tile da selezionare
									if(q==1 && selectedSlots[selectedSlots.Count-1].Tile != null){
										// Restores the unpressed sprite by type: the normal
										// background, the xploder background, or the padlock
										// sprite for locked padlocks.
										if(selectedSlots[selectedSlots.Count-1].Tile.tileType != sc_Tile.TileType.LineXploder && selectedSlots[selectedSlots.Count-1].Tile.tileType != sc_Tile.TileType.Padlock_locked){
											selectedSlots[selectedSlots.Count-1].Tile.ChangeTileSprite(sc_Tile.SPRITENAME_TILEBACKGROUND_NORMAL);
										}else if(selectedSlots[selectedSlots.Count-1].Tile.tileType == sc_Tile.TileType.LineXploder){
											selectedSlots[selectedSlots.Count-1].Tile.ChangeTileSprite(sc_Tile.SPRITENAME_TILEBACKGROUND_XPLODER);
										}else{
											selectedSlots[selectedSlots.Count-1].Tile.ChangeTileSprite("lucchetto_girato");
										}
									}

									if(selectedSlots[selectedSlots.Count-1].Tile != null){
										selectedSlots[selectedSlots.Count-1].Tile.AnimationDeselect();
									}
									if(selectedSlots.Count >= 2 && selectedSlots[selectedSlots.Count-2].Tile != null){
										// The new last tile replays its select animation with its
										// own path position, which is Count-1 before the removal.
										selectedSlots[selectedSlots.Count-2].Tile.AnimationSelect(selectedSlots.Count-1);
									}
									selectedSlots.RemoveAt(selectedSlots.Count-1);
									selectedSlots[selectedSlots.Count-1].HideLink();
								
									//controllo se ho tolto elementi a "esplosione"
									slot.parentGrid.HighlightXploderLines();
								
									//setto direzione
									if(selectedSlots.Count >= 2)
										WordBuffer.lastWordInputDirection = selectedSlots[selectedSlots.Count-2].GetDirectionTo(selectedSlots[selectedSlots.Count-1]);
								}
							}
						}
					}else{
						//do powerup on slot
						switch(currentPressMode){
						// Hammer explodes only this slot and freezes the map for 0.8. It reports
						// the character and counts a move only if slot.Tile is non-null after
						// ExplodeTile has run.
						case PressMode.Powerup_Hammer:
							slot.ExplodeTile(0,sc_Tile.ExplodeType.PowerUp);
							slot.parentGrid.FreezeMap(0.8f);
							if(MatchManager.Instance != null && slot.Tile != null){
								MatchManager.Instance.ElaborateSentenceToFind(slot.Tile.Character);
								MatchManager.Instance.Scores.totalMoves++;
							}

							// The effect prefab is spawned at this slot's position and is parented
							// to the grid's effect canvas when that canvas exists.
							GameObject hammerFx = (GameObject)GameObject.Instantiate( Resources.Load<GameObject>("Prefabs/Game Elements/Effects/Powerup_hammer_fx"),transform.position, Quaternion.identity);
							if(hammerFx != null && slot.parentGrid != null && slot.parentGrid.effectCanvas != null){
								hammerFx.transform.SetParent(slot.parentGrid.effectCanvas.transform);
							}
							SoundsManager.PlayEffect(SoundsDictionary.POWERUP_HAMMER);
							if(MatchManager.Instance != null){
								MatchManager.Instance.levelStats.powerup_used_hammer++;
							}

							// Switching to WaitingRelease makes the powerup act once per press,
							// because the following held frames find no matching case.
							currentPressMode = PressMode.WaitingRelease;
							break;
						// Bomb counts the move before any explosion. It then explodes this slot
						// and each of its up to eight existing neighbours, reporting each
						// neighbour's character before that neighbour explodes.
						case PressMode.PowerUp_Bomb:
							if(MatchManager.Instance != null && slot.Tile != null){
								MatchManager.Instance.Scores.totalMoves++;
							}

							slot.ExplodeTile(0,sc_Tile.ExplodeType.PowerUp);
							if(slot.GetNeighbour(sc_Slot.NeighbourDir.N) != null){
								if(MatchManager.Instance != null && slot.GetNeighbour(sc_Slot.NeighbourDir.N).Tile != null){
									MatchManager.Instance.ElaborateSentenceToFind(slot.GetNeighbour(sc_Slot.NeighbourDir.N).Tile.Character);
								}
								slot.GetNeighbour(sc_Slot.NeighbourDir.N).ExplodeTile(0,sc_Tile.ExplodeType.PowerUp);
							}
							if(slot.GetNeighbour(sc_Slot.NeighbourDir.NE) != null){
								if(MatchManager.Instance != null && slot.GetNeighbour(sc_Slot.NeighbourDir.NE).Tile != null){
									MatchManager.Instance.ElaborateSentenceToFind(slot.GetNeighbour(sc_Slot.NeighbourDir.NE).Tile.Character);
								}
								slot.GetNeighbour(sc_Slot.NeighbourDir.NE).ExplodeTile(0,sc_Tile.ExplodeType.PowerUp);
							}
							if(slot.GetNeighbour(sc_Slot.NeighbourDir.E) != null){
								if(MatchManager.Instance != null && slot.GetNeighbour(sc_Slot.NeighbourDir.E).Tile != null){
									MatchManager.Instance.ElaborateSentenceToFind(slot.GetNeighbour(sc_Slot.NeighbourDir.E).Tile.Character);
								}
								slot.GetNeighbour(sc_Slot.NeighbourDir.E).ExplodeTile(0,sc_Tile.ExplodeType.PowerUp);
							}
							if(slot.GetNeighbour(sc_Slot.NeighbourDir.SE) != null){
								if(MatchManager.Instance != null && slot.GetNeighbour(sc_Slot.NeighbourDir.SE).Tile != null){
									MatchManager.Instance.ElaborateSentenceToFind(slot.GetNeighbour(sc_Slot.NeighbourDir.SE).Tile.Character);
								}
								slot.GetNeighbour(sc_Slot.NeighbourDir.SE).ExplodeTile(0,sc_Tile.ExplodeType.PowerUp);
							}
							if(slot.GetNeighbour(sc_Slot.NeighbourDir.S) != null){
								if(MatchManager.Instance != null && slot.GetNeighbour(sc_Slot.NeighbourDir.S).Tile != null){
									MatchManager.Instance.ElaborateSentenceToFind(slot.GetNeighbour(sc_Slot.NeighbourDir.S).Tile.Character);
								}
								slot.GetNeighbour(sc_Slot.NeighbourDir.S).ExplodeTile(0,sc_Tile.ExplodeType.PowerUp);
							}
							if(slot.GetNeighbour(sc_Slot.NeighbourDir.SW) != null){
								if(MatchManager.Instance != null && slot.GetNeighbour(sc_Slot.NeighbourDir.SW).Tile != null){
									MatchManager.Instance.ElaborateSentenceToFind(slot.GetNeighbour(sc_Slot.NeighbourDir.SW).Tile.Character);
								}
								slot.GetNeighbour(sc_Slot.NeighbourDir.SW).ExplodeTile(0,sc_Tile.ExplodeType.PowerUp);
							}
							if(slot.GetNeighbour(sc_Slot.NeighbourDir.W) != null){
								if(MatchManager.Instance != null && slot.GetNeighbour(sc_Slot.NeighbourDir.W).Tile != null){
									MatchManager.Instance.ElaborateSentenceToFind(slot.GetNeighbour(sc_Slot.NeighbourDir.W).Tile.Character);
								}
								slot.GetNeighbour(sc_Slot.NeighbourDir.W).ExplodeTile(0,sc_Tile.ExplodeType.PowerUp);
							}
							if(slot.GetNeighbour(sc_Slot.NeighbourDir.NW) != null){
								if(MatchManager.Instance != null && slot.GetNeighbour(sc_Slot.NeighbourDir.NW).Tile != null){
									MatchManager.Instance.ElaborateSentenceToFind(slot.GetNeighbour(sc_Slot.NeighbourDir.NW).Tile.Character);
								}
								slot.GetNeighbour(sc_Slot.NeighbourDir.NW).ExplodeTile(0,sc_Tile.ExplodeType.PowerUp);
							}
							currentPressMode = PressMode.WaitingRelease;

							GameObject bombFx = (GameObject)GameObject.Instantiate( Resources.Load<GameObject>("Prefabs/Game Elements/Effects/Powerup_bomb_fx"),transform.position, Quaternion.identity);
							if(bombFx != null && slot.parentGrid != null && slot.parentGrid.effectCanvas != null){
								bombFx.transform.SetParent(slot.parentGrid.effectCanvas.transform);
							}
							SoundsManager.PlayEffect(SoundsDictionary.BOMB_EXPLODE);
							if(MatchManager.Instance != null){
								MatchManager.Instance.levelStats.powerup_used_bomb++;
							}
							break;
						// X2 turns the pressed slot's tile into a DoubleLetter, which the
						// selection code above lets join a path twice.
						case PressMode.PowerUp_X2:
							SoundsManager.PlayEffect(SoundsDictionary.POWERUP_X2);
							if(MatchManager.Instance != null){
								MatchManager.Instance.levelStats.powerup_used_x2++;
							}

							if(slot.Tile != null)
								slot.Tile.SetTileType(sc_Tile.TileType.DoubleLetter);
							currentPressMode = PressMode.WaitingRelease;
							break;
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Handles level-editor clicks only. Each case cycles one property of the slot on successive
	/// clicks.
	/// </summary>
	void OnMouseDown(){
		//EDITOR ONLY BELOW
		if(editMode){
			switch(editor.currentMode){
				// Toggles between Hidden and Normal, then rebuilds the grid's boundary graphics to
				// match the new shape.
				case sc_LevelEditor.EditMode.GridShaping:
					if(slot.slotType != sc_Slot.SlotType.Hidden){
						slot.ChangeSlotType(sc_Slot.SlotType.Hidden);
					}else{
						slot.ChangeSlotType(sc_Slot.SlotType.Normal);
					}
					slot.parentGrid.CreateBoundaryGraphics();
				break;
				case sc_LevelEditor.EditMode.SlotType:
					// Cycles Normal, Jelly_1, Jelly_2, Jelly_3 and back to Normal; other slot
					// types are left unchanged.
					switch(slot.slotType){
						case sc_Slot.SlotType.Normal:
							slot.ChangeSlotType(sc_Slot.SlotType.Jelly_1);
						break;
						case sc_Slot.SlotType.Jelly_1:
							slot.ChangeSlotType(sc_Slot.SlotType.Jelly_2);
						break;
						case sc_Slot.SlotType.Jelly_2:
							slot.ChangeSlotType(sc_Slot.SlotType.Jelly_3);
						break;
						case sc_Slot.SlotType.Jelly_3:
							slot.ChangeSlotType(sc_Slot.SlotType.Normal);
						break;
					}
				break;
				case sc_LevelEditor.EditMode.AddRocks:
					//metto il tipo di roccia come spawning type
					switch(slot.spawningType){
						// Any listed non-rock type starts the rock cycle at Rock_1, and Rock_3
						// returns to Normal. Types not listed keep their spawning type.
						case sc_Tile.TileType.Normal:case sc_Tile.TileType.Token:case sc_Tile.TileType.TokenTarget:case sc_Tile.TileType.LineXploder:case sc_Tile.TileType.Padlock_locked:case sc_Tile.TileType.Padlock_unlocked: case sc_Tile.TileType.Bomb: case sc_Tile.TileType.DoubleLetter:
							slot.spawningType = sc_Tile.TileType.Rock_1;
						break;
						case sc_Tile.TileType.Rock_1:
							slot.spawningType = sc_Tile.TileType.Rock_2;
						break;
						case sc_Tile.TileType.Rock_2:
							slot.spawningType = sc_Tile.TileType.Rock_3;
						break;
						case sc_Tile.TileType.Rock_3:
							slot.spawningType = sc_Tile.TileType.Normal;
						break;
					}

					//se non era di quel tipo distruggo e creo tile di base
					if(slot.Tile != null){
						// Any existing tile is destroyed. A new tile is spawned from the grid's
						// prefab, with character 'a', only when the spawning type is not Normal.
						slot.Tile.DestroyTile(true);
					}

					if(slot.spawningType != sc_Tile.TileType.Normal){
						//creo la nuova tile e riempio i valori di lui da zero alla roccia
						GameObject temp = GameObject.Instantiate(slot.parentGrid.prefab_Tile.gameObject) as GameObject;
						sc_Tile tempTile = temp.GetComponent<sc_Tile>();
						tempTile.Character = 'a';
						slot.SpawnTile(tempTile);
					}
				break;
				case sc_LevelEditor.EditMode.AddToken:
					// Cycles Token, TokenTarget, Normal. The else-if is reached only with Token or
					// TokenTarget, so its test picks out Token.
					if(slot.spawningType != sc_Tile.TileType.Token && slot.spawningType != sc_Tile.TileType.TokenTarget){
						slot.spawningType = sc_Tile.TileType.Token;
					}else if(slot.spawningType != sc_Tile.TileType.TokenTarget){
						slot.spawningType = sc_Tile.TileType.TokenTarget;
					}else{
						slot.spawningType = sc_Tile.TileType.Normal;
					}

					//se non era di quel tipo distruggo e creo tile di base
					if(slot.Tile != null){
						slot.Tile.DestroyTile(true);
					}
					
					if(slot.spawningType != sc_Tile.TileType.Normal){
						//creo la nuova tile e riempio i valori di lui da zero alla roccia
						GameObject temp = GameObject.Instantiate(slot.parentGrid.prefab_Tile.gameObject) as GameObject;
						sc_Tile tempTile = temp.GetComponent<sc_Tile>();
						tempTile.Character = 'a';
						tempTile.GetComponent<sc_Tile>().alive = false;
						slot.SpawnTile(tempTile);
					}
				break;
				case sc_LevelEditor.EditMode.AddPadlocks:
					// The same three-step cycle for padlocks: Padlock_locked, Padlock_unlocked,
					// Normal. The spawned tile is marked not alive before SpawnTile, as for
					// tokens.
					if(slot.spawningType != sc_Tile.TileType.Padlock_locked && slot.spawningType != sc_Tile.TileType.Padlock_unlocked){
						slot.spawningType = sc_Tile.TileType.Padlock_locked;
					}else if(slot.spawningType != sc_Tile.TileType.Padlock_unlocked){
						slot.spawningType = sc_Tile.TileType.Padlock_unlocked;
					}else{
						slot.spawningType = sc_Tile.TileType.Normal;
					}
					
					//se non era di quel tipo distruggo e creo tile di base
					if(slot.Tile != null){
						slot.Tile.DestroyTile(true);
					}
					
					if(slot.spawningType != sc_Tile.TileType.Normal){
						//creo la nuova tile e riempio i valori di lui da zero alla roccia
						GameObject temp = GameObject.Instantiate(slot.parentGrid.prefab_Tile.gameObject) as GameObject;
						sc_Tile tempTile = temp.GetComponent<sc_Tile>();
						tempTile.Character = 'a';
						tempTile.GetComponent<sc_Tile>().alive = false;
						slot.SpawnTile(tempTile);
					}
					break;
				case sc_LevelEditor.EditMode.AddBomb:
					// The first click makes a bomb with countdown 9 on both the tile and the
					// slot's spawning value. Later clicks lower only the tile's countdown, and a
					// click at 1 or below removes the bomb and restores Normal. From 9, eight
					// clicks reach 1 and the ninth removes it.
					if(slot.spawningType != sc_Tile.TileType.Bomb){
						slot.spawningType = sc_Tile.TileType.Bomb;
						//riempio la bomb di valori
						GameObject temp = GameObject.Instantiate(slot.parentGrid.prefab_Tile.gameObject) as GameObject;
						sc_Tile tempTile = temp.GetComponent<sc_Tile>();
						tempTile.Character = 'a';
						tempTile.GetComponent<sc_Tile>().alive = false;
						tempTile.bombCountDown = 9;
						slot.spawningBombCountdown = 9;
						slot.SpawnTile(tempTile);
					}else if(slot.Tile != null){
						if(slot.Tile.bombCountDown <= 1){
							slot.spawningType = sc_Tile.TileType.Normal;
							slot.Tile.DestroyTile(true);
						}else{
							slot.Tile.bombCountDown--;
							slot.Tile.SetTileType(sc_Tile.TileType.Bomb);
						}
					}
					break;
				case sc_LevelEditor.EditMode.Respawners:
					//faccio l'accensione a rotazione delle varie posizioni del respawners...
					if(slot.gridCoords.x == 0 || slot.gridCoords.y == 0 || slot.gridCoords.x == slot.parentGrid.width-1 || slot.gridCoords.y == slot.parentGrid.height-1){
						//pulisco il conta click se cambio slot
						if(editor_lastClickedSlot == null || editor_lastClickedSlot != slot){
							// Only border slots react. ClickCount_respawners is static and shared
							// by all slot inputs, while editor_lastClickedSlot is this component's
							// own field, set at the end of each editor click. The counter restarts
							// at 0 when that field is null or holds another slot.
							ClickCount_respawners = 0;
						}

						// The click count modulo 4 picks a respawner row: 0 for the y == 0 edge
						// indexed by x, 1 for x == width-1 indexed by y, 2 for y == height-1
						// indexed by x, and 3 for x == 0 indexed by y. A click whose side does not
						// hold this slot toggles nothing but still advances the count. E.g. with
						// width and height above 1, corner (0,0) toggles row 0 on its first click
						// and row 3 on its fourth.
						if(ClickCount_respawners%4 == 0){
							if(slot.gridCoords.y == 0){
								slot.parentGrid.tileRespawners[0,(int)slot.gridCoords.x].enabled = !slot.parentGrid.tileRespawners[0,(int)slot.gridCoords.x].enabled;
							}
						}
						if(ClickCount_respawners%4 == 1){
							if(slot.gridCoords.x == slot.parentGrid.width-1){
								slot.parentGrid.tileRespawners[1,(int)slot.gridCoords.y].enabled = !slot.parentGrid.tileRespawners[1,(int)slot.gridCoords.y].enabled;
							}
						}
						if(ClickCount_respawners%4 == 2){
							if(slot.gridCoords.y == slot.parentGrid.height-1){
								slot.parentGrid.tileRespawners[2,(int)slot.gridCoords.x].enabled = !slot.parentGrid.tileRespawners[2,(int)slot.gridCoords.x].enabled;
							}
						}
						if(ClickCount_respawners%4 == 3){
							if(slot.gridCoords.x == 0){
								slot.parentGrid.tileRespawners[3,(int)slot.gridCoords.y].enabled = !slot.parentGrid.tileRespawners[3,(int)slot.gridCoords.y].enabled;
							}
						}

						// Boundary graphics are rebuilt after every border click, even when
						// nothing was toggled.
						slot.parentGrid.CreateBoundaryGraphics();
						ClickCount_respawners++;
					}
				break;
			}

			editor_lastClickedSlot = slot;
		}
	}
}
