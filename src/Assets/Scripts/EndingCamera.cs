/*
 * Runs a scripted ending from a fixed-step counter. It moves itself and the main camera by
 * MapManager.scrollVel, shakes the ship, and spawns effects around the camera target. At set steps
 * it swaps and recolors dialog lines and switches EndingChar states. Depending on
 * GameUI.difficulty, the scene stops early by fading in a black image and typing an unlock message
 * into the third line; lower difficulty cuts earlier.
 */
using UnityEngine;
using UnityEngine.UI;

public class EndingCamera : MonoBehaviour {
	
	public GameObject[] objPlayers;
	public GameObject objShip;
	public static Text[] txtDialog = new Text[3];
	public static string[] strDialog = new string[3];
	public static GameObject objBlack;
	float alpha;
	int stateFrame;
	
	/// <summary>
	/// Characters of each strDialog line shown so far, kept as a fraction; set to 0 to retype a new
	/// line.
	/// </summary>
	float[] dialogLen = new float[3];

	void Start () {
		objBlack = GameObject.Find("imgBlack");
		for(int i=0; i<3; i++) {
			txtDialog[i] = GameObject.Find("txtDialog"+(i+1)).GetComponent<Text>();
			txtDialog[i].text = string.Empty;
			strDialog[i] = string.Empty;
		}
		objBlack.GetComponent<Image>().color = new Color(0.0f,0.0f,0.0f,0.0f);
		print("endingcam3 "+objBlack);
	}
	
	void FixedUpdate () {
		stateFrame ++;
		// EndingChar also adds this scroll speed to its positions every step.
		if( stateFrame == 1 ) {
			MapManager.scrollVel = Vector3.left * 0.6f;
		}
		transform.position += MapManager.scrollVel;
		MyCamera.getInstance().transform.position = transform.position;
		MyCamera.getInstance().transform.eulerAngles = transform.eulerAngles;
		MapManager.targetCamPos = transform.position + transform.forward * 30.0f;
		
		// Puts the ship at a small random height above or below the origin, switching sides every
		// two steps.
		if( (stateFrame%4) < 2 ) {
			objShip.transform.position = Vector3.up * Common.Rnd(0.2f);
		} else {
			objShip.transform.position = Vector3.down * Common.Rnd(0.2f);
		}
		
		Vector3 pos = MapManager.targetCamPos;
		pos.x += 5.0f + Common.Rnd(20.0f);
		pos.y += -20.0f + Common.Rnd(40.0f);
		pos.z += -7.0f + Common.Rnd(20.0f);
		
		for(int i=0; i<3; i++) {
			// Typing advances 0.4 characters per step, so a 40-character line takes 100 steps.
			// Flooring keeps the Substring length at or below the string length.
			if( dialogLen[i] < strDialog[i].Length ) {
				dialogLen[i] += 0.4f;
				int len = Mathf.FloorToInt( dialogLen[i] );
				txtDialog[i].text = strDialog[i].Substring(0,len);
			}
		}
		
		// Before step 840, four effects are spawned per step, each a random walk from the previous
		// position.
		if( stateFrame < 840 ) {
			for(int i=0; i<4; i++) {
				pos.x += -5.0f + Common.Rnd(10.0f);
				pos.y += -5.0f + Common.Rnd(10.0f);
				pos.z += -2.0f + Common.Rnd(4.0f);
				
				GameObject obj = Instantiate(MapManager.GetInstance().fxList[0],pos, Quaternion.identity);
				obj.transform.parent = MapManager.rootRoom.transform;
				obj.transform.localScale *= 0.6f + Common.Rnd(1.0f);
			}
		}
		
		
		// Events match exact stateFrame values, so each fires once; the fade blocks below decide
		// which later events are reached.
		if( stateFrame == 60 ) {
			txtDialog[0].color = Color.yellow;
			strDialog[0] = "PAUL: She's gonna blow!";
			dialogLen[0] = 0;
		}
		if( stateFrame == 360 ) {
			txtDialog[0].color = Color.green;
			strDialog[0] = "ANGELICA: Out of the way you fat bug!";
			dialogLen[0] = 0;
			
			objPlayers[3].GetComponent<EndingChar>().setState( EndingChar.END_DIE );
		}
		
		if( stateFrame == 600 ) {
			txtDialog[1].color = Color.cyan;
			strDialog[1] = "ROLAND: I'll deal with you another day, bye!";
			dialogLen[1] = 0;
			
			objPlayers[4].GetComponent<EndingChar>().setState( EndingChar.END_ESCAPE );
		}
		
		if( stateFrame == 960 ) {
			txtDialog[1].text = strDialog[1] = string.Empty;
			dialogLen[1] = 0;
			txtDialog[0].color = Color.red;
			strDialog[0] = "CREED: We made it! wait...\n    what happened to Otis?!";
			dialogLen[0] = 0;
			
			MapManager.scrollVel = Vector3.left * 0.5f;
		}
		
		if( stateFrame == 1080 ) {
			MapManager.scrollVel = Vector3.left * 0.3f;
		}
		
		if( stateFrame == 1200 ) {
			txtDialog[0].color = Color.green;
			strDialog[0] = "ANGELICA: NOOO! OTIS~\n   he didn’t make it... BOOHOO!";
			dialogLen[0] = 0;
		}
		
		// At difficulty 0 or below, alpha rises by 0.02 per step from step 1441, reaching 1 after
		// about 50 steps, and then the unlock line is set. The return skips every later event.
		if( GameUI.difficulty <= 0.0f && stateFrame > 1440 ) {
			if( alpha < 1.0f ) {
				alpha += 0.02f;
				objBlack.GetComponent<Image>().color = new Color(0.0f,0.0f,0.0f,alpha);
			} else {
				strDialog[2] = "You unlocked HARD MODE!!      \nBeat it to find out what really happens!";
			}
			return;
		}
		
		if( stateFrame == 1680 ) {
			MapManager.scrollVel = Vector3.zero;
			objPlayers[3].GetComponent<EndingChar>().setState( EndingChar.END_COMEBACK );
			txtDialog[0].color = Color.magenta;
			strDialog[0] = "OTIS: Looking for me?";
			dialogLen[0] = 0;
		}
		
		if( stateFrame == 1860 ) {
			txtDialog[1].color = Color.green;
			strDialog[1] = "ANGELICA: You're alive... ASSHOLE!";
			dialogLen[1] = 0;
		}
		
		if( stateFrame == 2160 ) {
			txtDialog[1].text = strDialog[1] = string.Empty;
			dialogLen[1] = 0;
			txtDialog[0].color = new Color(1.0f,0.5f,0.0f);
			strDialog[0] = "ROBOT 2187: Anyone seen robot 3587?";
			dialogLen[0] = 0;
		}
		
		if( stateFrame == 2400 ) {
			txtDialog[1].color = Color.red;
			strDialog[1] = "CREED: Hate to break it to ya but...";
			dialogLen[1] = 0;
		}
		
		if( stateFrame == 2640 ) {
			txtDialog[0].color = Color.red;
			strDialog[0] = "CREED: He probably exploded in the wreck";
			dialogLen[0] = 0;
			txtDialog[1].text = strDialog[1] = string.Empty;
			dialogLen[1] = 0;
		}
		
		if( stateFrame == 2880 ) {
			txtDialog[1].color = new Color(1.0f,0.5f,0.0f);
			strDialog[1] = "ROBOT 2187: NOOoooOOOooo!!";
			dialogLen[1] = 0;
		}
		
		// Applies the same cut for difficulty up to 0.5, so the step-3060 event below never runs
		// in that case.
		if( GameUI.difficulty <= 0.5f && stateFrame >= 3060 ) {
			if( alpha < 1.0f ) {
				alpha += 0.02f;
				objBlack.GetComponent<Image>().color = new Color(0.0f,0.0f,0.0f,alpha);
			} else {
				strDialog[2] = "You unlocked GAMER MODE!!      \nBeat it to find out what really happens!";
			}
			return;
		}
		
		if( stateFrame == 3060 ) {
			txtDialog[0].color = new Color(1.0f,0.5f,0.0f);
			strDialog[0] = "ROBOT 2187: We will never drill minerals together again *sob*";
			dialogLen[0] = 0;
			txtDialog[1].text = strDialog[1] = string.Empty;
			dialogLen[1] = 0;
		}
		
		if( stateFrame == 3360 ) {
			txtDialog[0].color = Color.yellow;
			strDialog[0] = "PAUL: Sorry boy, these things happen";
			dialogLen[0] = 0;
			txtDialog[1].text = strDialog[1] = string.Empty;
			dialogLen[1] = 0;
		}
		
		if( stateFrame == 3600 ) {
			txtDialog[0].color = Color.green;
			strDialog[0] = "ANGELICA: Just a job man, but I made a few bucks. Lets head down to the Kebab shop!";
			dialogLen[0] = 0;
			
			txtDialog[1].text = strDialog[1] = string.Empty;
			dialogLen[1] = 0;
		}
		
		// Above difficulty 1, no event follows and each step only repeats the camera, ship and
		// typing updates.
		if( GameUI.difficulty <= 1.0f && stateFrame >= 3900 ) {
			if( alpha < 1.0f ) {
				alpha += 0.02f;
				objBlack.GetComponent<Image>().color = new Color(0.0f,0.0f,0.0f,alpha);
			} else {
				strDialog[2] = "You unlocked WANKER MODE!!      \njust kidding! thanks for playing to the end!";
			}
			return;
		}
	}
}
