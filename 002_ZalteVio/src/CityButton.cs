/*
 * Turns taps on menu and board buttons into calls on the shared CityBuildScript and MenuScript.
 * Each bool field marks one role, and OnMouseDown checks every role in turn, so a button with
 * several flags set runs each matching action. ActiveBuild is also called from DragScript when a
 * touch lands on a menu item. Update plays the pop scale animation that Clicked starts, and keeps
 * the child mesh's alpha at 1 for piece buttons.
 */
using UnityEngine;
using System.IO;
using Rapid.Unity.Localization;

public class CityButton : MonoBehaviour {
	
	public TextMesh MainText;
	public TextMesh YesText;
	public TextMesh NoText;
	
	
	[HideInInspector]
	public GameObject AskWindow;
	
	[HideInInspector]
	public GameObject BlackQuad;
	[HideInInspector]
	public GameObject StarScore;
	
	[HideInInspector]
	public GameObject PartObj;
	[HideInInspector]
	
	public GameObject Hourglas;
	
	/// <summary>
	/// Last alpha written to the child material, so Update writes "_Alpha" only when the value
	/// changes instead of every frame.
	/// </summary>
	public float CurrentAlpha;
	
	public int Cost;
	public int CarID;
	public int ShortCutID;

	public float SizeX;
	public float SizeY;

	/// <summary>
	/// Drives the pop animation: it grows while Scale is true and is then shrunk back in Update.
	/// </summary>
	public float ScaleTImmer;
	public float StationaryTimmer;
	private float EndTimmer = 1.5f;
	private bool CanBuy = true;
	/// <summary>
	/// Value passed to PuschedSlider on the next Slider tap; it flips after each tap, so the first
	/// tap sends true, the second false, and so on.
	/// </summary>
	private bool Open = true;

	public GameObject MenuObject;
	public GameObject CityObject;

	public CityBuildScript.SquareID ButtonID;
	public bool SelectApice;
	public bool ClearAll;
	public bool ZoomIn;
	public bool ZoomOut;
	public bool TestBool;
	public bool OnMenu;
	public bool IsMenu;
	public bool Save;
	public bool Scale;
	public bool End;
	public bool Slider;
	public bool CarPice;
	public bool ShortCut;
	public bool Pawn;
	public bool VisblePawn;
	public bool Yes;
	public bool No;
	public TextAsset InAsset;
	public TextAsset OutAsset;
	public Sprite ZoomInSprite;
	public Sprite ZoomOutSprite;
	public bool SaveChanges;
	[HideInInspector]
	public GameObject GamingObj;









	public void OnMouseDown() {

		if (ShortCut) {
			CityObject.GetComponent<CityBuildScript>().pawn = false;
			 MenuObject.GetComponent<MenuScript>().ShortCutFunction(ShortCutID);
			 CityObject.GetComponent<CityBuildScript>().playClickSound();

		}
		if (CarPice) {
			CityObject.GetComponent<CityBuildScript>().pawn = false;
			ActiveCar();
		}
		// Fills the confirmation window's texts for the current language, with Swedish text only
		// for Swedish and English for any other language, then shows it; the reset itself happens
		// only when its Yes button is tapped.
		if (ClearAll) {

			string Lang = LanguageDatabase.CurrentLanguage.ToString();
			
			if(Lang == "Swedish"){
				MainText.text = "Återställ spelplanen?";
				NoText.text =  "Nej";
				YesText.text = "Ja";				
			}else{
				MainText.text = "Reset the game board?";
				NoText.text =  "No";
				YesText.text = "Yes";
			}
			AskWindow.SetActive(true);
			
		}
		// Yes and No buttons hide their parent object, which closes the confirmation window before
		// any reset runs.
		if (Yes) {
			transform.parent.gameObject.SetActive(false);
			CityObject.GetComponent<CityBuildScript>().playClickSound();
			CityObject.GetComponent<CityBuildScript>().pawn = false;
			CityObject.GetComponent<CityBuildScript>().ClearAll();
		}
		if (No) {
			transform.parent.gameObject.SetActive(false);
		}
		if (Slider) {
			CityObject.GetComponent<CityBuildScript>().playClickSound();
			CityObject.GetComponent<CityBuildScript>().PuschedSlider(Open);
			Open = !Open;
		}
		// ZoomIn and ZoomOut swap on each tap, together with the sprite, so one button alternates
		// between the two Zoom values; else-if stops both from running on the same tap.
		if (ZoomIn) {
			CityObject.GetComponent<CityBuildScript>().playClickSound();
			CityObject.GetComponent<CityBuildScript>().Zoom(4f);
			transform.GetComponent<SpriteRenderer>().sprite = ZoomOutSprite;
			ZoomIn = false;
			ZoomOut = true;
			
		} else if (ZoomOut) {
			CityObject.GetComponent<CityBuildScript>().playClickSound();
			CityObject.GetComponent<CityBuildScript>().Zoom(11f);
			transform.GetComponent<SpriteRenderer>().sprite = ZoomInSprite;
			ZoomOut = false;
			ZoomIn = true;
		}
		
		if (Save) {
			CityObject.GetComponent<CityBuildScript>().playClickSound();
			
			CityObject.GetComponent<CityBuildScript>().Save();
			// PartObj is optional, so it is only hidden when assigned.
			if(PartObj){
				PartObj.SetActive(false);
			}
		}
		
		if(End){
			CityObject.GetComponent<CityBuildScript>().playClickSound();
			
			CityObject.GetComponent<CityBuildScript>().Save();
			
			SaveChanges = true;
		}
		
		if(Pawn){
			CityObject.GetComponent<CityBuildScript>().playClickSound();
			CityObject.GetComponent<CityBuildScript>().pawn = !CityObject.GetComponent<CityBuildScript>().pawn;
		}
		if(VisblePawn){
			
			gameObject.SetActive(false);
		}
	}
	
	void Start() {

		if (BlackQuad) {
			// Writes to sharedMaterial, so every renderer using this material also becomes fully
			// transparent black.
			BlackQuad.GetComponent<MeshRenderer>().sharedMaterial.color = new Color(0f,0f,0f,0f);
		}
		
		if (InAsset) {
			// LoadImage replaces the 1x1 placeholder with the decoded image size, so the starting
			// size does not matter.
			Texture2D tex = new Texture2D(1, 1);
			tex.LoadImage(InAsset.bytes);
			
			ZoomInSprite = Sprite.Create(tex, new Rect(1, 1, 126, 126), new Vector2(0.5f, 0.5f));
		}
		if (OutAsset) {
			Texture2D tex = new Texture2D(1, 1);
			tex.LoadImage(OutAsset.bytes);
			
			ZoomOutSprite = Sprite.Create(tex, new Rect(1, 1, 126,126), new Vector2(0.5f, 0.5f));
			transform.GetComponent<SpriteRenderer>().sprite = ZoomOutSprite;
		}
	}
	
	void Update() {
		
		// Growth is 4 units per second, so at 60 fps each frame adds about 0.067; after crossing
		// 1.6 the else branch shrinks the scale by the same rate, and once it drops under 1.2 it
		// is set to 1.3.
		if (Scale) {
			ScaleTImmer += Time.deltaTime * 4f;
			
			if (ScaleTImmer > 1.6f) {
				Scale = false;
			}
			
			transform.localScale = new Vector3(ScaleTImmer,ScaleTImmer,1);
		}else if(ScaleTImmer > 1.2f){
			ScaleTImmer -= Time.deltaTime * 4f;
			
			transform.localScale = new Vector3(ScaleTImmer,ScaleTImmer,1);
			
			if(ScaleTImmer < 1.2f){
				transform.localScale = new Vector3(1.3f,1.3f,1);
			}
		}
		
		if (SaveChanges) {
			if (EndTimmer > 0) {
				EndTimmer = 0;
			} else {
				SaveChanges = false;
			}
		}
		
		// Only piece buttons reset the alpha; the CurrentAlpha check limits the material write to
		// the first frame after the value differs from 1.
		if (SelectApice || CarPice) {
			CanBuy = true;
			if (CurrentAlpha != 1f) {
				
				// Takes the first MeshFilter found in this object or its children; its material is
				// shared, so other objects using it also change.
				MeshFilter Mesh = transform.GetComponentInChildren<MeshFilter>();
				Mesh.transform.GetComponent<MeshRenderer>().sharedMaterial.SetFloat("_Alpha",1f);
			CurrentAlpha = 1f;
			}
		}else {
			CanBuy = true;
		}
		
	}
	void Clicked() {
		Scale = true;
	}
	
	/// <summary>
	/// Starts car placement only when CityBuildScript is not building, not waiting to build and not
	/// moving an object, so a tap during any of these does nothing.
	/// </summary>
	public void ActiveCar() {
		if (IsMenu) {
			OnMenu = IsMenu;
		}
		
		if (CanBuy && !CityObject.GetComponent<CityBuildScript>().Building && !CityObject.GetComponent<CityBuildScript>().wantTobuild && CityObject.GetComponent<CityBuildScript>().movingObject == null) {
			Clicked();
			CityBuildScript CBC = CityObject.GetComponent<CityBuildScript>();
			CBC.DeployCar = true;

			CBC.CarID = CarID;
			
			CBC.PlayAudioClipParent3D(CBC.ButtonSound, CBC.MainCamera.transform, 1f);
			CBC.BuildingCost = Cost;
			CBC.CarID = CarID;
			
			CBC.pawn = false;
		}
	}
	
	/// <summary>
	/// Same guard as ActiveCar; when it passes, hands this button's footprint, ID and cost to
	/// CityBuildScript and marks the menu busy, so the next board tap places this building.
	/// </summary>
	public void ActiveBuild() {
		if (IsMenu) {
			OnMenu = IsMenu;
		}
		
		if (CanBuy && !CityObject.GetComponent<CityBuildScript>().Building && !CityObject.GetComponent<CityBuildScript>().wantTobuild && CityObject.GetComponent<CityBuildScript>().movingObject == null) {
			
			Clicked();
			MenuObject.GetComponent<MenuScript>().OnMenu = true;
			TestBool = true;
			CityBuildScript CBC = CityObject.GetComponent<CityBuildScript>();
			
			CBC.SizeX = SizeX;
			CBC.SizeY = SizeY;
			CBC.wantTobuild = true;
			CBC.CurrentID = ButtonID;
			
			CBC.PlayAudioClipParent3D(CBC.ButtonSound, CBC.MainCamera.transform, 1f);
			
			CBC.BuildingCost = Cost;
			
			CBC.pawn = false;
		}
	}

}
