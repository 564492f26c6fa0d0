/*
 * Shows the ship-building progress screen for the current profile's ShipProgress, handled for
 * values 1 to 36. Create builds only the ship-piece sprites that stage needs, with the newest
 * piece fully transparent, and sets the progress bar to the previous stage's length. Once the
 * stage-1 dialog finishes, or after startDelay for other stages, Create calls showPartShip.
 * showPartShip fades the new piece in, and for some stages fades out the piece it replaces, bursts
 * particles over it and, after timeFillingbar, grows the bar to the new stage. The menu button and
 * the UpPanel stay disabled while these timed animations run, and Update enforces the panel side
 * by counting elapsed time.
 */
using UnityEngine;

public class Ship : Window
{
		public Sprite trophy;
		/// <summary>
		/// Created only at stage 1. While it is non-null, Update keeps resetting timeProgresupdate
		/// to 0.
		/// </summary>
		Dialog dlg;
		/// <summary>
		/// Emitter over the newly added piece. showPartShip scales it to 5 over
		/// timeCreatePartofShip, then parks it off screen at (2000, 2000).
		/// </summary>
		ParticlesEmitter po;
		/// <summary>
		/// Extra emitters, created only for stages 7, 8, 14, 17, 18 and 32 (both) and for stages 11
		/// and 34 (po1 only). Otherwise they stay null, which showPartShip checks before animating
		/// them.
		/// </summary>
		ParticlesEmitter po1, po2;
		/// <summary>
		/// Travels along the bar's growing end during the fill and is destroyed 2 s after its move
		/// finishes.
		/// </summary>
		ParticlesEmitter progressParticle1;
		/// <summary>
		/// Slot i holds piece "Ship" + (i+1). Only the slots a stage needs are filled and the rest
		/// stay null, so every pass over the array null-checks.
		/// </summary>
		Sprite[] shipCollect = new Sprite[36];
		/// <summary>
		/// Fixed position for each slot, copied onto whichever sprites Create builds.
		/// </summary>
		Vector3[] positionSprite = new Vector3[36];
		UpPanel mUpPanel;
		TextLabel NameProgress;
		/// <summary>
		/// Seconds counted by Update, compared against startDelay + timeCreatePartofShip +
		/// timeFillingbar = 0.6 + 1 + 1.1 = 2.7.
		/// </summary>
		float timeProgresupdate = 0f;
		/// <summary>
		/// Wait before showPartShip runs for every stage except 1.
		/// </summary>
		float startDelay = 0.6f;
		/// <summary>
		/// Duration of each fade, scale and move animation started by showPartShip.
		/// </summary>
		float timeCreatePartofShip = 1f;
		/// <summary>
		/// Delay from the start of showPartShip to the start of the bar fill. Added to
		/// timeCreatePartofShip it gives the 2.1 s after which the menu button is re-enabled.
		/// </summary>
		float timeFillingbar = 1.1f;
		// Create function
		static public int ShipPuzzleAdd = 0;
		/// <summary>
		/// Builds and returns the scene for the current ShipProgress. If Initialize of "Ship/scene"
		/// fails, it destroys the new GameObject and returns null. The order of the depth passes
		/// matters, because the later passes overwrite the depths set earlier.
		/// </summary>
		static public Ship Create (DynamicScene parent, string ActionString, int progres, DynamicScene.CrossSceneEffect effect)
		{
				GameObject newObject = new GameObject ();  
				// Without a parent the new object stays at the scene root.
				if (parent != null)  
						newObject.transform.parent = parent.transform;
				Ship shipScene = newObject.AddComponent<Ship> ();

				if (!shipScene.Initialize (parent, null, "Ship/scene", effect, true)) {
						Logger.Message ("Error create hidden scene Ship");
						DestroyImmediate (newObject);  
						return null;
				}

				// Music stays stopped until showPartShip starts "fon_hidden" when the bar fill
				// begins.
				GameRoot.SoundSystem.StopMusic ();
				
				shipScene.Depth = shipScene.MaxDepth;

				shipScene.mUpPanel = UpPanel.Create (shipScene, string.Empty, 7, DynamicScene.CrossSceneEffect.None);
				shipScene.Enabled = true;
				shipScene.mUpPanel.GetButton ("MenuButton").OnPress += shipScene.ExitInMenu;
				shipScene.mUpPanel.mEndTimePulse = 0f;
				shipScene.DepthInc ();
				// Keeps the panel 10 depth units below the scene's maximum, which DepthInc has
				// just changed.
				shipScene.mUpPanel.Depth = shipScene.MaxDepth - 10;
				shipScene.GetButton ("BackButton").Enabled = false;
				shipScene.GetButton ("BackButton").Visible = false;
				shipScene.GetSprite("PanelBack").MainColor = new Color(1f,1f, 1f,1f);
				shipScene.GetButton ("BackButton").Enabled = true;
				shipScene.GetButton ("BackButton").Visible = true;
				shipScene.GetSprite ("Tube").Depth = -17;
				shipScene.GetSprite ("Bar").Depth = -18;
				shipScene.GetSprite ("Mask").Depth = -19;
				shipScene.GetSprite ("Glares").Depth = -20;
				
				shipScene.NameProgress = TextLabel.Create (newObject, "default", "yellow");
				shipScene.NameProgress.Text = GameRoot.Texts.GetString (50013);
				shipScene.NameProgress.Position = new Vector3 (504, 753, 1);
				shipScene.NameProgress.Depth = -20;
				shipScene.NameProgress.TextSize = 9f;
				// Places the bar's centre for the previous stage. For example, ShipProgress 10
				// gives x = 260 + 9*680/72 = 345, and stage 1 leaves it at 260.
				shipScene.GetSprite ("Bar").Position = new Vector3 (260 + (GameRoot.Profiles.Current.ShipProgress - 1) * 680 / (72f), shipScene.GetSprite ("Bar").Position.y, 1);
				// Multiplies the scene's bar width by (ShipProgress-1)*338/36. For example, stage
				// 10 multiplies it by 84.5, and stage 1 collapses it to 0.
				shipScene.GetSprite ("Bar").Scale = new Vector3 (shipScene.GetSprite ("Bar").Scale.x * (GameRoot.Profiles.Current.ShipProgress - 1) * 338 / 36, shipScene.GetSprite ("Bar").Scale.y, 1);
				// When opened from a Match3Scene, this handler is not attached to BackButton.
				if (!(parent is Match3Scene)) {
						shipScene.GetButton ("BackButton").OnPress = shipScene.BackButtonPress;
				}

				// Many later slots share nearly the same spot around (734, 461), while a few
				// pieces sit elsewhere.
				shipScene.positionSprite [ 35] = new Vector3 (734, 481, 0);
				shipScene.positionSprite [ 34] = new Vector3 (840, 192, 0);
				shipScene.positionSprite [ 33] = new Vector3 (734, 479, 0);
				shipScene.positionSprite [ 32] = new Vector3 (560, 238, 0);
				shipScene.positionSprite [ 31] = new Vector3 (734, 462, 0);
				shipScene.positionSprite [ 30] = new Vector3 (734, 468, 0);
				shipScene.positionSprite [ 29] = new Vector3 (734, 468, 0);
				shipScene.positionSprite [ 28] = new Vector3 (734, 464, 0);
				shipScene.positionSprite [ 27] = new Vector3 (732, 461, 0);
				shipScene.positionSprite [ 26] = new Vector3 (732, 461, 0);
				shipScene.positionSprite [ 25] = new Vector3 (732, 461, 0);
				shipScene.positionSprite [ 24] = new Vector3 (732, 461, 0);
				shipScene.positionSprite [ 23] = new Vector3 (734, 461, 0);
				shipScene.positionSprite [ 22] = new Vector3 (734, 461, 0);
				shipScene.positionSprite [ 21] = new Vector3 (734, 461, 0);
				shipScene.positionSprite [ 20] = new Vector3 (734, 461, 0);
				shipScene.positionSprite [ 19] = new Vector3 (734, 461, 0);
				shipScene.positionSprite [ 18] = new Vector3 (734, 461, 0);
				shipScene.positionSprite [ 17] = new Vector3 (734, 461, 0);
				shipScene.positionSprite [ 16] = new Vector3 (734, 461, 0);
				shipScene.positionSprite [ 15] = new Vector3 (734, 461, 0);
				shipScene.positionSprite [ 14] = new Vector3 (788, 264, 0);
				shipScene.positionSprite [ 13] = new Vector3 (734, 465, 0);
				shipScene.positionSprite [ 12] = new Vector3 (681, 465, 0);
				shipScene.positionSprite [ 11] = 
						new Vector3 (681, 465, 0);
				shipScene.positionSprite [ 10] = new Vector3 (444, 358, 0);
				shipScene.positionSprite [ 9] = new Vector3 (681, 354, 0);
				shipScene.positionSprite [ 8] = new Vector3 (681, 352, 0);
				shipScene.positionSprite [ 7] = new Vector3 (681, 354, 0);
				shipScene.positionSprite [ 6] = new Vector3 (677, 343, 0);
				shipScene.positionSprite [ 5] = new Vector3 (680, 332, 0);
				shipScene.positionSprite [ 4] = new Vector3 (680, 332, 0);
				shipScene.positionSprite [ 3] = new Vector3 (671, 322, 0);
				shipScene.positionSprite [ 2] = new Vector3 (668, 322, 0);
				shipScene.positionSprite [ 1] = new Vector3 (671, 255, 0);
				shipScene.positionSprite [ 0] = new Vector3 (284, 236, 0);
				
				// Each stage branch creates only the sprites that stage shows and makes the
				// stage's own piece transparent so showPartShip can fade it in. Stages 1 to 3
				// simply add pieces on top of the earlier ones.
				if(GameRoot.Profiles.Current.ShipProgress == 1){
					shipScene.shipCollect[0] = Sprite.Create(shipScene.gameObject, "Ship", "Ship1");
					shipScene.shipCollect[0].MainColor = new Color(1f,1f,1f,0f);
				}
				if(GameRoot.Profiles.Current.ShipProgress == 2){
					shipScene.shipCollect[0] = Sprite.Create(shipScene.gameObject, "Ship", "Ship1");
					shipScene.shipCollect[1] = Sprite.Create(shipScene.gameObject, "Ship", "Ship2");
					shipScene.shipCollect[1].MainColor = new Color(1f,1f,1f,0f);
				}
				if(GameRoot.Profiles.Current.ShipProgress == 3){
					shipScene.shipCollect[0] = Sprite.Create(shipScene.gameObject, "Ship", "Ship1");
					shipScene.shipCollect[1] = Sprite.Create(shipScene.gameObject, "Ship", "Ship2");
					shipScene.shipCollect[2] = Sprite.Create(shipScene.gameObject, "Ship", "Ship3");
					shipScene.shipCollect[2].MainColor = new Color(1f,1f,1f,0f);
				}
				
				// Stages 4 to 14 hold Ship1, Ship2, the previous piece and the new one. For
				// example, stage 10 fills slots 0, 1, 8 and 9, and showPartShip later fades slot 8
				// out while slot 9 fades in.
				if(GameRoot.Profiles.Current.ShipProgress >3 && GameRoot.Profiles.Current.ShipProgress <15){
					for(int i = 0; i<2; i++){
						shipScene.shipCollect[i] = Sprite.Create(shipScene.gameObject, "Ship", "Ship" + (i+1).ToString());
						shipScene.shipCollect[i].Depth = -shipScene.shipCollect[i].Depth;
					}
					shipScene.shipCollect[GameRoot.Profiles.Current.ShipProgress -2] = Sprite.Create(shipScene.gameObject, "Ship", "Ship" + (GameRoot.Profiles.Current.ShipProgress-1).ToString());
					shipScene.shipCollect[GameRoot.Profiles.Current.ShipProgress -1] = Sprite.Create(shipScene.gameObject, "Ship", "Ship" + GameRoot.Profiles.Current.ShipProgress.ToString());
					shipScene.shipCollect[GameRoot.Profiles.Current.ShipProgress -1].MainColor = new Color(1f,1f,1f,0f);
				}
				// At 15 and 16, Ship14 stays visible and is not faded out, unlike in the ranges on
				// either side.
				if(GameRoot.Profiles.Current.ShipProgress == 15){
					for(int i = 0; i<2; i++){
						shipScene.shipCollect[i] = Sprite.Create(shipScene.gameObject, "Ship", "Ship" + (i+1).ToString());
						shipScene.shipCollect[i].Depth = shipScene.shipCollect[i].Depth + 0.1f;
					}
					shipScene.shipCollect[13] = Sprite.Create(shipScene.gameObject, "Ship", "Ship14");
					shipScene.shipCollect[14] = Sprite.Create(shipScene.gameObject, "Ship", "Ship15");
					shipScene.shipCollect[14].MainColor = new Color(1f,1f,1f,0f);
				}
				if(GameRoot.Profiles.Current.ShipProgress == 16){
					for(int i = 0; i<2; i++){
						shipScene.shipCollect[i] = Sprite.Create(shipScene.gameObject, "Ship", "Ship" + (i+1).ToString());
						
					}
					shipScene.shipCollect[13] = Sprite.Create(shipScene.gameObject, "Ship", "Ship14");
					shipScene.shipCollect[14] = Sprite.Create(shipScene.gameObject, "Ship", "Ship15");
					shipScene.shipCollect[15] = Sprite.Create(shipScene.gameObject, "Ship", "Ship16");
					shipScene.shipCollect[15].MainColor = new Color(1f,1f,1f,0f);
				}
				// Stages 17 to 32 also keep Ship15 in slot 14. For example, stage 20 fills slots
				// 0, 1, 14, 18 and 19.
				if(GameRoot.Profiles.Current.ShipProgress >16 && GameRoot.Profiles.Current.ShipProgress <33){
					for(int i = 0; i<2; i++){
						shipScene.shipCollect[i] = Sprite.Create(shipScene.gameObject, "Ship", "Ship" + (i+1).ToString());
						shipScene.shipCollect[i].Depth = shipScene.shipCollect[i].Depth + 0.1f;
					}
					shipScene.shipCollect[14] = Sprite.Create(shipScene.gameObject, "Ship", "Ship15");
					shipScene.shipCollect[GameRoot.Profiles.Current.ShipProgress -2] = Sprite.Create(shipScene.gameObject, "Ship", "Ship" + (GameRoot.Profiles.Current.ShipProgress - 1).ToString());
					shipScene.shipCollect[GameRoot.Profiles.Current.ShipProgress -1] = Sprite.Create(shipScene.gameObject, "Ship", "Ship" + GameRoot.Profiles.Current.ShipProgress.ToString());
					shipScene.shipCollect[GameRoot.Profiles.Current.ShipProgress -1].MainColor = new Color(1f,1f,1f,0f);
				}
				// From 33 on, Ship15 and every piece from Ship32 up to the current stage stay, and
				// each later branch adds one more slot.
				if(GameRoot.Profiles.Current.ShipProgress == 33){
					for(int i = 0; i<2; i++){
						shipScene.shipCollect[i] = Sprite.Create(shipScene.gameObject, "Ship", "Ship" + (i+1).ToString());
						shipScene.shipCollect[i].Depth = shipScene.shipCollect[i].Depth + 0.1f;
					}
					shipScene.shipCollect[14] = Sprite.Create(shipScene.gameObject, "Ship", "Ship15");
					shipScene.shipCollect[31] = Sprite.Create(shipScene.gameObject, "Ship", "Ship32");
					shipScene.shipCollect[32] = Sprite.Create(shipScene.gameObject, "Ship", "Ship33");
					shipScene.shipCollect[32].MainColor = new Color(1f,1f,1f,0f);
				}
				if(GameRoot.Profiles.Current.ShipProgress == 34){
					for(int i = 0; i<2; i++){
						shipScene.shipCollect[i] = Sprite.Create(shipScene.gameObject, "Ship", "Ship" + (i+1).ToString());
						shipScene.shipCollect[i].Depth = shipScene.shipCollect[i].Depth + 0.1f;
					}
					shipScene.shipCollect[14] = Sprite.Create(shipScene.gameObject, "Ship", "Ship15");
					shipScene.shipCollect[31] = Sprite.Create(shipScene.gameObject, "Ship", "Ship32");
					shipScene.shipCollect[32] = Sprite.Create(shipScene.gameObject, "Ship", "Ship33");
					shipScene.shipCollect[33] = Sprite.Create(shipScene.gameObject, "Ship", "Ship34");
					shipScene.shipCollect[33].MainColor = new Color(1f,1f,1f,0f);
				}
				if(GameRoot.Profiles.Current.ShipProgress == 35){
					for(int i = 0; i<2; i++){
						shipScene.shipCollect[i] = Sprite.Create(shipScene.gameObject, "Ship", "Ship" + (i+1).ToString());
						shipScene.shipCollect[i].Depth = shipScene.shipCollect[i].Depth + 0.1f;
					}
					shipScene.shipCollect[14] = Sprite.Create(shipScene.gameObject, "Ship", "Ship15");
					shipScene.shipCollect[31] = Sprite.Create(shipScene.gameObject, "Ship", "Ship32");
					shipScene.shipCollect[32] = Sprite.Create(shipScene.gameObject, "Ship", "Ship33");
					shipScene.shipCollect[33] = Sprite.Create(shipScene.gameObject, "Ship", "Ship34");
					shipScene.shipCollect[34] = Sprite.Create(shipScene.gameObject, "Ship", "Ship35");
					shipScene.shipCollect[34].MainColor = new Color(1f,1f,1f,0f);
				}
				if(GameRoot.Profiles.Current.ShipProgress == 36){
					for(int i = 0; i<2; i++){
						shipScene.shipCollect[i] = Sprite.Create(shipScene.gameObject, "Ship", "Ship" + (i+1).ToString());
						shipScene.shipCollect[i].Depth = shipScene.shipCollect[i].Depth + 0.1f;
					}
					shipScene.shipCollect[14] = Sprite.Create(shipScene.gameObject, "Ship", "Ship15");
					shipScene.shipCollect[31] = Sprite.Create(shipScene.gameObject, "Ship", "Ship32");
					shipScene.shipCollect[32] = Sprite.Create(shipScene.gameObject, "Ship", "Ship33");
					shipScene.shipCollect[33] = Sprite.Create(shipScene.gameObject, "Ship", "Ship34");
					shipScene.shipCollect[34] = Sprite.Create(shipScene.gameObject, "Ship", "Ship35");
					shipScene.shipCollect[35] = Sprite.Create(shipScene.gameObject, "Ship", "Ship36");
					shipScene.shipCollect[35].MainColor = new Color(1f,1f,1f,0f);
				}
				// Moves every created sprite to its slot position and gives it MaxDepth as a
				// common starting depth.
				for(int i = 1; i<= 36; i++){
					if(shipScene.shipCollect[i-1]!=null){
						shipScene.shipCollect[i-1].Depth = shipScene.MaxDepth;
						shipScene.shipCollect[i-1].Position = shipScene.positionSprite[i-1];
					}
				}
				// Gives slots 14, 32 and 34 their own depths, 5, 6 and 7 below MaxDepth, so they
				// are not layered at MaxDepth with the others.
				if(GameRoot.Profiles.Current.ShipProgress >=15 && shipScene.shipCollect[14]!=null){
					shipScene.shipCollect[14].Depth = shipScene.MaxDepth - 5;
				}
				if (GameRoot.Profiles.Current.ShipProgress >= 33 && shipScene.shipCollect[32] !=null) {
					shipScene.shipCollect[32].Depth = shipScene.MaxDepth - 6;
				}
				if (GameRoot.Profiles.Current.ShipProgress >= 35 && shipScene.shipCollect[34] !=null) {
					shipScene.shipCollect[34].Depth = shipScene.MaxDepth - 7;
				}
				// Stage 1 runs the reveal only after dialog 40, which is shown after 1.3 s. Until
				// then, the scene is disabled.
				if (GameRoot.Profiles.Current.ShipProgress == 1) {
						shipScene.Enabled = false;
						shipScene.dlg = GameRoot.Dialogs.Create (40, -1);
						if (shipScene.dlg != null) {
								shipScene.dlg.Show (shipScene, 1.3f);
						}
					shipScene.mUpPanel.GetButton("MenuButton").Enabled = false;
					// This timer runs from creation on GameRoot's object, so the menu button
					// returns 2.1 s later whether or not the dialog has closed.
					TimeBomb.Create (GameRoot.Instance.gameObject, shipScene.timeFillingbar + shipScene.timeCreatePartofShip).OnTime += () =>
					{
						shipScene.mUpPanel.GetButton ("MenuButton").Enabled = true;
					};
					// The -10 pass below then moves this sprite to -12.
					shipScene.shipCollect[0].Depth = -2;
					if (shipScene.dlg != null) {
					shipScene.dlg.OnFinish += () =>
					{
						// If the dialog could not be created, the reveal starts immediately
						// instead.
						shipScene.showPartShip(GameRoot.Profiles.Current.ShipProgress);
					};
					}
					else
						shipScene.showPartShip(GameRoot.Profiles.Current.ShipProgress);

				}
				else{
					// Other stages reveal after startDelay. Both the re-enable timer and
					// showPartShip start then, so the menu button returns at 0.6 + 2.1 = 2.7 s,
					// the same window that Update uses for the panel.
					shipScene.mUpPanel.GetButton("MenuButton").Enabled = false;
					TimeBomb.Create (newObject, shipScene.startDelay).OnTime = () =>
					{
						TimeBomb.Create (GameRoot.Instance.gameObject, shipScene.timeFillingbar + shipScene.timeCreatePartofShip).OnTime += () =>
						{
							// The timer belongs to GameRoot's object rather than the scene, so
							// this callback checks that the scene and its panel still exist.
							if(shipScene!= null && shipScene.mUpPanel!=null && shipScene.mUpPanel.GetButton ("MenuButton")!=null)
								shipScene.mUpPanel.GetButton ("MenuButton").Enabled = true;
						};
						shipScene.showPartShip(GameRoot.Profiles.Current.ShipProgress);
					};

				}
				// From stage 3 on, the filled slots among the first three get -3, -2.9 and -2.8,
				// overriding MaxDepth. After the -10 pass they end at -13, -12.9 and -12.8.
				if(GameRoot.Profiles.Current.ShipProgress >2){
					for(int i = 0; i<3; i++){
						if(i <= shipScene.shipCollect.Length && shipScene.shipCollect[i]!=null)
							shipScene.shipCollect[i].Depth =  -3 + i*0.1f;
					}				
				} 
				// Shifts every created piece by -10. For example, slot 14 ends at MaxDepth - 15.
				for (int i = 0; i<36; i++){
					
						if( i <= shipScene.shipCollect.Length && shipScene.shipCollect[i]!=null)
							shipScene.shipCollect[i].Depth +=  -10;

				}
				// The action string is processed before the 0.5 s show starts.
				shipScene.ActionProcessing (ActionString);
				shipScene.Show (0.5f);

				
				return shipScene;
		}

		/// <summary>
		/// Animates the reveal for stage number. The sprites Create built for that same stage must
		/// exist, so number must equal the stage they were made for and lie between 1 and 36,
		/// otherwise shipCollect[number-1] fails. The bar and particle targets read ShipProgress
		/// again rather than number.
		/// </summary>
		void showPartShip(int number){

				GameRoot.SoundSystem.PlaySound ("ship");
				if(number == 1)
					shipCollect [0].ChangeColor (new Color(1f,1f,1f,1f), timeCreatePartofShip, ChangeType.StartToEnd);
				if(number == 2)
					shipCollect [1].ChangeColor (new Color(1f,1f,1f,1f), timeCreatePartofShip, ChangeType.StartToEnd);
				if(number == 3)
					shipCollect [2].ChangeColor (new Color(1f,1f,1f,1f), timeCreatePartofShip, ChangeType.StartToEnd);
				if(number == 16)
					shipCollect [15].ChangeColor (new Color(1f,1f,1f,1f), timeCreatePartofShip, ChangeType.StartToEnd);
				// In these ranges the new piece replaces the previous one, so the previous piece
				// fades to alpha 0 while the new one fades to 1.
				if((number > 3 && number <15) || (number > 16 && number <33)){
					shipCollect [number -2].ChangeColor (new Color(1f,1f,1f,0f), timeCreatePartofShip, ChangeType.StartToEnd);
					shipCollect [number -1].ChangeColor (new Color(1f,1f,1f,1f), timeCreatePartofShip, ChangeType.StartToEnd);
				}
				// These stages keep earlier pieces, so only the new piece fades in.
				if(number == 15 ||number ==33 ||number ==34 ||number ==35 || number ==36)
					shipCollect [number -1].ChangeColor (new Color(1f,1f,1f,1f), timeCreatePartofShip, ChangeType.StartToEnd);
				// The bar fill waits timeFillingbar (1.1 s) and lasts timeCreatePartofShip (1 s).
				TimeBomb.Create (gameObject, timeFillingbar).OnTime = () =>{
				
						GameRoot.SoundSystem.PlayMusick("fon_hidden");
					
						// Bar scale becomes ShipProgress*338/36f and its centre 260 +
						// ShipProgress*680/72. For example, stage 10 gives about 93.9 and 354.4,
						// up from 84.5 times the scene width and 345.
						GetSprite ("Bar").ChangeScale (new Vector3 (GameRoot.Profiles.Current.ShipProgress * 338 / 36f, GetSprite ("Bar").Scale.y, 1), timeCreatePartofShip, ChangeType.StartToEnd);
						GetSprite ("Bar").ChangePosition (new Vector3 (260 + GameRoot.Profiles.Current.ShipProgress * 680 / (72f), GetSprite ("Bar").Position.y, 1), timeCreatePartofShip, ChangeType.StartToEnd);
						
						progressParticle1 = ParticlesEmitter.Create (gameObject, "progress");
						progressParticle1.Scale = new Vector3 (1000, 1000, 1);
						// The particle moves twice as far per stage as the bar centre does. For
						// example, stage 10 goes from 430 to about 448.9, 12 units above the bar.
						progressParticle1.Position = new Vector3 (260 + (GameRoot.Profiles.Current.ShipProgress - 1) * 680 / (36f), GetSprite ("Bar").Position.y + 12, 1);
						progressParticle1.ChangePosition (new Vector3 (260 + (GameRoot.Profiles.Current.ShipProgress) * 680 / (36f), progressParticle1.Position.y, 1), timeCreatePartofShip, ChangeType.StartToEnd).OnFinish += () => {         
						progressParticle1.Destroy (2f);
						};
				};
				// Parented to the new piece's object. Stages below 4 use the piece's own position,
				// while the others use hand-placed screen points.
				po = ParticlesEmitter.Create (shipCollect[number-1].gameObject, "artefact1");
				if(number <4)
					po.Position = shipCollect[number-1].Position;
				if(number ==4)
					po.Position = ParticlePosition(668,441);
				if(number ==5)
					po.Position = ParticlePosition(760,475);
				if(number ==6)
					po.Position = ParticlePosition(594,474);
				// Some stages spread two or three emitters over the new piece, all parented to
				// that piece's object.
				if(number ==7){
					po1 = ParticlesEmitter.Create (shipCollect[6].gameObject, "artefact1");
					po2 = ParticlesEmitter.Create (shipCollect[6].gameObject, "artefact1");
					po.Position = ParticlePosition(532,384);
					po1.Position = ParticlePosition(632,400);
					 po2.Position = ParticlePosition(852,395);
				}
				if(number ==8){
					po1 = ParticlesEmitter.Create (shipCollect[7].gameObject, "artefact1");
					po2 = ParticlesEmitter.Create (shipCollect[7].gameObject, "artefact1");
					po.Position = ParticlePosition(524,378);
					po1.Position = ParticlePosition(837,400);
					po2.Position = ParticlePosition(525,330);
				}
				if(number ==9)
					po.Position = ParticlePosition(510,343);
				if(number ==10)
					po.Position = ParticlePosition(592,359);
				if(number ==11){
					po1 = ParticlesEmitter.Create (shipCollect[10].gameObject, "artefact1");
					po.Position = ParticlePosition(840,310);
					po1.Position = ParticlePosition(586,298);
				}
				if(number ==12)
					po.Position = ParticlePosition(695,304);
				if(number ==13)
					po.Position = ParticlePosition(589,258);
				if(number ==14){
					po1 = ParticlesEmitter.Create (shipCollect[13].gameObject, "artefact1");
					po2 = ParticlesEmitter.Create (shipCollect[13].gameObject, "artefact1");
					po.Position = ParticlePosition(715,232);
					po1.Position = ParticlePosition(831,254);
					po2.Position = ParticlePosition(949,344);
				}
				if(number ==15)
					po.Position = ParticlePosition(786,499);
				if(number ==16)
					po.Position = ParticlePosition(828,473);
				if(number ==17){
					po1 = ParticlesEmitter.Create (shipCollect[16].gameObject, "artefact1");
					po2 = ParticlesEmitter.Create (shipCollect[16].gameObject, "artefact1");
					po.Position = ParticlePosition(648,342);
					po1.Position = ParticlePosition(536,249);
					po2.Position = ParticlePosition(833,323);
				}
				if(number ==18){
					po1 = ParticlesEmitter.Create (shipCollect[17].gameObject, "artefact1");
					po2 = ParticlesEmitter.Create (shipCollect[17].gameObject, "artefact1");
					po.Position = ParticlePosition(603,197);
					po1.Position = ParticlePosition(809,305);
					po2.Position = ParticlePosition(928,318);
				}
				if(number ==19)
					po.Position = ParticlePosition(498,458);
				if(number ==20)
					po.Position = ParticlePosition(901,406);
				if(number ==21)
					po.Position = ParticlePosition(719,439);
				if(number ==22)
					po.Position = ParticlePosition(683,425);
				if(number ==23)
					po.Position = ParticlePosition(706,205);
				if(number ==24)
					po.Position = ParticlePosition(639,482);
				if(number ==25)
					po.Position = ParticlePosition(482,281);
				if(number ==26)
					po.Position = ParticlePosition(577,284);
				if(number ==27)
					po.Position = ParticlePosition(866,304);
				if(number ==28)
					po.Position = ParticlePosition(965,381);
				if(number ==29)
					po.Position = ParticlePosition(755,288);
				if(number ==30)
					po.Position = ParticlePosition(750,146);
				if(number ==31)
					po.Position = ParticlePosition(525,350);
				if(number ==32){
					po1 = ParticlesEmitter.Create (shipCollect[31].gameObject, "artefact1");
					po2 = ParticlesEmitter.Create (shipCollect[31].gameObject, "artefact1");
					po.Position = ParticlePosition(543,439);
					po1.Position = ParticlePosition(669,507);
					po2.Position = ParticlePosition(776,505);
				}
				if(number ==33)
					po.Position = ParticlePosition(553,532);
				if(number ==34){
					po1 = ParticlesEmitter.Create (shipCollect[33].gameObject, "artefact1");
					po.Position = ParticlePosition(604,216);
					po1.Position = ParticlePosition(872,194);
				}
				if(number ==35)
					po.Position = ParticlePosition(852,560);
				if(number ==36)
					po.Position = ParticlePosition(743,63);
				// Each emitter grows to scale 5 over the piece's fade time and is then moved off
				// screen instead of destroyed.
				po.ChangeScale (new Vector3 (5, 5, 1), timeCreatePartofShip, ChangeType.StartToEnd).OnFinish += () => {         
						po.Position = new Vector3 (2000, 2000, 1);
				};
				if(po1 !=null){
					po1.ChangeScale (new Vector3 (5, 5, 1), timeCreatePartofShip, ChangeType.StartToEnd).OnFinish += () => {         
						po1.Position = new Vector3 (2000, 2000, 1);
					};
				}
				if(po2 !=null){
					po2.ChangeScale (new Vector3 (5, 5, 1), timeCreatePartofShip, ChangeType.StartToEnd).OnFinish += () => {         
						po2.Position = new Vector3 (2000, 2000, 1);
					};
				}
		}
		/// <summary>
		/// Turns a point measured downward from the top of a 768-high screen into a bottom-up
		/// position at z = 1. For example, (668, 441) becomes (668, 327, 1).
		/// </summary>
		Vector3 ParticlePosition(int x, int y){
				Vector3 pos = Vector3.zero;
				pos.x = x;
				pos.y = 768 - y;
				pos.z = 1;

				return pos;
		}
		/// <summary>
		/// Advances the level before moving the scenario on.
		/// </summary>
		private void BackButtonPress()
		{
				GameRoot.IncLevel();
				GameRoot.ScenarioProgress();
		}
			
		/// <summary>
		/// Resets ShipPuzzleAdd to 0 and returns true when the current profile's ShipProgress is
		/// above 0. For example, 0 returns false and 1 returns true.
		/// </summary>
		static public bool AddShipPuzzle(int trophy)
		{
				ShipPuzzleAdd = 0;
				if (GameRoot.Profiles.Current.ShipProgress > 0) {
						return true;
				}
				return false;
		}
		
		/// <summary>
		/// Saves the profiles before the prompt opens, so progress is stored whatever the player
		/// chooses.
		/// </summary>
		public void ExitInMenu()
		{
				GameRoot.Profiles.Save ();
				AskExitMenu askExit = AskExitMenu.Create (this, DynamicScene.CrossSceneEffect.Dark);
				askExit.Depth = -10;
		}
		
		/// <summary>
		/// Keeps the top panel in step with the scene and holds it disabled until the reveal
		/// sequence's time has passed.
		/// </summary>
		void Update()
		{
		// Nothing happens while UpdateChanger returns false.
		if (!UpdateChanger ())
						return;
				// The panel follows the scene's Enabled state, so the stage-1 disable also
				// disables it.
				mUpPanel.Enabled = Enabled;
				timeProgresupdate += Time.deltaTime;
				// While a dialog reference is held, the counter stays at 0, so the window below
				// never starts.
				if (dlg != null) {
						timeProgresupdate = 0f;
				}
				// For the first 2.7 s of counted time, the panel stays disabled even when the
				// scene is enabled.
				if (timeProgresupdate <= (startDelay + timeCreatePartofShip + timeFillingbar) ){
						mUpPanel.Enabled = false;
				}
		}
}
