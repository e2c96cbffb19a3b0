/*
 * Turns keyboard, gamepad or on-screen touch input into calls on the sibling Character.
 * FixedUpdate sends a movement vector to Character.Move each physics step, and Update packs the
 * frame's presses into Character.Action flags for Character.Perform. isMobile picks the input
 * source, and on mobile the single attack button maps to an action chosen by type.
 */
using UnityEngine;

[RequireComponent(typeof(Character))]
public class CharacterInput : MonoBehaviour {
	public enum CharacterType {
		Melee,
		Shootable,
		Throwable
	}

	Character character;
	Vector2 axis;
	[HideInInspector]
	public bool isMobile;
	public CharacterType type;

	ControlButton jumpButton;
	ControlButton attackButton;
	Joystick moveJoystick;

	// Use this for initialization
	void Start () {
		character = GetComponent<Character> ();

		axis = new Vector2();
	}

	void FixedUpdate () {
		if(!isMobile){
			axis.x = Input.GetAxis("Horizontal");
			axis.y = Input.GetAxis("Vertical");
			// True whenever raw horizontal input is non-zero, even while the smoothed axis is
			// still ramping up or down.
			bool isAxisRaw = !(Input.GetAxisRaw("Horizontal") == 0);

			character.Move(axis, isAxisRaw);
		}else{
			axis = getMoveVector(moveJoystick.offset);
			// Uses the same 0.7 dead zone as getMoveVector.
			bool isAxisRaw = Mathf.Abs(moveJoystick.offset.x) > 0.7f;

			character.Move(axis, isAxisRaw);
		}
	}

	void Update () {
		Character.Action actions = new Character.Action ();

		// Mobile never sets this, so Down, DownHold and DownThrough come only from the desktop
		// vertical axis.
		bool isSwipeDown = isMobile ? false : Input.GetAxisRaw ("Vertical") < 0;

		actions |= (isSwipeDown) ? Character.Action.Down : 0;
		actions |= (isSwipeDown) ? Character.Action.DownHold : 0;

		bool isJumping = isMobile ? jumpButton.pressed : Input.GetButtonDown ("Jump");

		actions |= (isJumping) ? Character.Action.Jump : 0;
		actions |= (isJumping && isSwipeDown) ? Character.Action.DownThrough : 0;

		if(isMobile && jumpButton.pressed){
			// Cleared after reading so one tap gives Jump for only one frame.
			jumpButton.pressed = false;
		}

		actions |= Input.GetKey (KeyCode.B) ? Character.Action.BubbleBlock : 0;

		if(isMobile){
			if(attackButton.pressed){
				// Cleared before the IsAttacking check, so a tap during an attack is dropped, not
				// queued; the other actions of the frame still go through.
				attackButton.pressed = false;

				if (character.IsAttacking) {
					character.Perform (actions);
					return;
				}

				if(type == CharacterType.Melee){
					actions |= Character.Action.QuickAttack;
					SoundController.Instance.PlaySound(SoundController.Instance.quickAttackSound);
				} else if(type == CharacterType.Throwable){
					actions |= Character.Action.ThromMain;
				} else if(type == CharacterType.Shootable){
					actions |= Character.Action.Cast;
				}
			}
		}else{
			actions |= (Input.GetButtonDown ("Fire1")) ? Character.Action.QuickAttack : 0;
			actions |= (Input.GetButtonDown ("Fire2")) ? Character.Action.ThromMain : 0;
			actions |= (Input.GetButtonDown ("Fire3")) ? Character.Action.Cast : 0;
			actions |= (Input.GetKeyDown (KeyCode.Z)) ? Character.Action.LaunchOne : 0;
			actions |= (Input.GetKeyDown (KeyCode.X)) ? Character.Action.LaunchTwo : 0;
			actions |= (Input.GetKeyDown (KeyCode.C)) ? Character.Action.LaunchThree : 0;
			actions |= Input.GetKeyDown (KeyCode.H) ? Character.Action.Heal : 0;
		}

		character.Perform (actions);
	}

	/// <summary>
	/// The mobile branches of Update and FixedUpdate read these controls, so this call must come
	/// before they run.
	/// </summary>
	public void SetMobileInputEnabled(Joystick _moveJoystick, ControlButton _jumpButton, ControlButton _attackButton){
		moveJoystick = _moveJoystick;
		jumpButton = _jumpButton;
		attackButton = _attackButton;

		isMobile = true;
	}

	Vector2 getMoveVector(Vector2 joystickOffset){
		Vector2 returnedVec = Vector2.zero;

		// Each component under 0.7 in magnitude is zeroed: an offset of (0.5, 0.9) gives a target
		// of (0, 0.9).
		if(Mathf.Abs(joystickOffset.x) < 0.7f){
			returnedVec.x = 0;
		}else{
			returnedVec.x = joystickOffset.x;
		}

		if(Mathf.Abs(joystickOffset.y) < 0.7f){
			returnedVec.y = 0;
		}else{
			returnedVec.y = joystickOffset.y;
		}

		// Called from FixedUpdate, where Time.deltaTime is the fixed step; at 0.02 s, t is 0.2, so
		// axis moves a fifth of the way to the target each step.
		return Vector2.Lerp(axis, returnedVec, Time.deltaTime*10);
	}
}
