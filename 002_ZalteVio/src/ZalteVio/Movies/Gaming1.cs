/*
 * Runs a mini-game shell that, when activated, loads the SpinGame prefab from Resources and
 * instantiates it, and destroys that instance when deactivated. Most game hooks have empty bodies,
 * and pointer handling passes straight to the base class. End hands the score to the end screen
 * and disables this component so Update stops running.
 */
using UnityEngine;
using Rapid;
using Rapid.Input;
using Rapid.Unity;
using Rapid.Unity.Gui;

namespace ZalteVio.Movies {
public class Gaming1 : MiniGame {
	public GameObject GameObj;

	public AudioReference LaidPieceSound;
	public AudioReference SolvedSound;


	public enum State { Running, Solved }

	void Start() {


	}



	override public void InitializeGame() {
		
	}

	override public void ResetGame() { }

	override public void ClearGame() { }


	override public void QuitGame() {
		base.QuitGame();
	}

	public override void SetActive(bool active) {
		gameObject.SetActive(active);
		if (active) {
			// The null check keeps repeated activation from spawning a second copy; clearing the
			// reference on deactivation lets the next activation load a fresh instance.
			if (!GameObj) {
				GameObject prefab = Resources.Load<GameObject>("Prefab/SpinGame");
				GameObj = Instantiate(prefab) as GameObject;
			}
		}
		else {
			Destroy(GameObj);
			GameObj = null;
		}
	}

	override public void Continue() {
	}

	override public void NextLevel() {
	}

	public void PreviousPuzzle() {
	}

	void InitPuzzle() {
	}

	void End(int Score) {
		EndScreen.Instance.Show(Score, this);
		enabled = false;
	}

	public void Update() {
		if (GameObj)
		{

		}
	}

	bool IsSolved() { return true; }

	public override bool AssignPointer(InputPointer pointer) {
		return base.AssignPointer(pointer);
	}

	public override void ReleasePointer(InputPointer pointer) {
		base.ReleasePointer(pointer);
	}

	public void OnClick(IGuiClickable sender, WorldPointer pointer) {
	}

	public void OnSubmit(TextInput sender) {
	}

	public void OnSnap(ScrollList sender) {
	}

	void OnDrawGizmosSelected() {
	}
}

}
