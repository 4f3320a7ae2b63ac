/*
 * Keeps a cast item attached to a character's hand in a pose that matches the character's age
 * group and stance. A drop into a hand slot is rejected when both hands already hold items, when
 * the character wears a protective suit, or when the character is a dummy. Otherwise the cast is
 * placed and scaled, the hand is recorded, and the character's stance changes are followed until
 * removal or discard.
 */
using UnityEngine;

namespace Zalmera
{
	public class HandleCast : MonoBehaviour
	{
		public AudioClip audio;
		public float leftHandSitting;
		public float rightHandSitting;
		public bool isRightCast;

		PickController pc;
		CharController currentCharacter;
		public bool inRightHand = true;
		
		void Start()
		{
			pc = GetComponent<PickController>();
			pc.OnMouseDown += HandleMouseDown;
			pc.OnWasAccepted += HandleWasAccepted;
			pc.OnWasRemoved += HandleWasRemoved;
			pc.OnWasDiscarded += HandleWasRemoved;
		}

		void HandleMouseDown()
		{
			// A right-hand cast is mirrored on x while held by the pointer; a left one is not.
			if (isRightCast)
			{
				transform.localScale = new Vector3(-1, 1, 1);
			}
			else
			{
				transform.localScale = Vector3.one;
			}
		}
		
		void HandleWasAccepted(Container con)
		{
			if(con.tagName == TagName.CharHand || con.tagName == TagName.CharHandR)
			{
				if(con.transform.parent.GetComponentInChildren<Hand>().leftHandItem != null && con.transform.parent.GetComponentInChildren<Hand>().rightHandItem != null)
				{
					con.Discard(pc);
					return;
				}
				
				if(con.GetComponentInParent<CharController>().GetComponentInChildren<ProtectiveSuit>() != null)
				{
					con.Discard(pc);
					return;
				}
				
				// currentCharacter is set before the dummy check because scaleTeenKid and
				// ChangeCastState read it, and it is cleared again on rejection.
				currentCharacter = con.GetComponentInParent<CharController>();
				if(currentCharacter.isDummy)
				{
					con.Discard(pc);
					currentCharacter = null;
					return;
				}
				if(con.tagName == TagName.CharHand)
				{
					transform.localPosition = new Vector3(0.023f, 0.027f, 0);
					// Only teens and kids are rescaled, so adults keep their scale. For a
					// right-hand cast the scale is reset to one and shrunk again, which undoes the
					// x mirroring from pickup.
					scaleTeenKid(0.75f, 0.6f);
					if (isRightCast)
					{
						transform.localScale = Vector3.one;
						scaleTeenKid(0.75f, 0.6f);
					}
				}
				if(con.tagName == TagName.CharHandR)
				{
					transform.localPosition = new Vector3(-0.023f, 0.027f, 0);
					// Negative factors keep the x mirroring on this hand. A left-hand cast is
					// first mirrored explicitly so that adults, whom scaleTeenKid leaves alone,
					// also end up mirrored.
					scaleTeenKid(-0.75f,-0.6f);
					if (!isRightCast)
					{
						transform.localScale = new Vector3(-1, 1, 1);
						scaleTeenKid(-0.75f,-0.6f);
					}

				}
				// CharHand counts as the left hand here, and CharHandR sets inRightHand.
				if(con.tagName == TagName.CharHand)
				{
					inRightHand = false; 
				}
				else
				{
					inRightHand = true;
				}


				// This subscription pairs with the unsubscribe in HandleWasRemoved. The current
				// stance is then applied at once, so the first pose does not wait for a stance
				// change.
				currentCharacter.OnChangeState += HandleOnChangeState;
				SoundManager.Instance.Play(SoundManager.SoundType.Effect, audio != null ? audio.name : "No sound", 1.0f);
				ChangeCastState(currentCharacter.CurrentStance);
			}
		}

		void HandleWasRemoved(Container con)
		{
			if(currentCharacter != null)
			{
				currentCharacter.OnChangeState -= HandleOnChangeState;
			}
			if (isRightCast)
			{
				transform.localScale = new Vector3(-1, 1, 1);
			}
			else
			{
				transform.localScale = Vector3.one;
			}
		}

		void HandleWasDiscarded(Container con)
		{
			if(currentCharacter != null)
			{
				currentCharacter.OnChangeState -= HandleOnChangeState;
			}
		}

		void HandleOnChangeState(CharController.StanceTypes stanceType)
		{
			ChangeCastState(stanceType);
		}

		void ChangeCastState(CharController.StanceTypes stanceType)
		{
			// Only STANDING and SITTING move the cast, and other stances leave it where it is.
			// Offsets are chosen per character type, and eulerAngles sets the world rotation, not
			// the local one.
			if(stanceType == CharController.StanceTypes.STANDING)
			{
				if(inRightHand)
				{
					if(currentCharacter.CharType == CharController.CharacterType.NONE)
					{
						transform.localPosition = new Vector3(-0.015f, 0.016f, transform.localPosition.z);
					}
					else if(currentCharacter.CharType == CharController.CharacterType.MOM)
					{
						transform.localPosition = new Vector3(-0.065f, -0.04f, transform.localPosition.z);
					}
					else
					{
						transform.localPosition = new Vector3(-0.05f, 0f, transform.localPosition.z);
					}
					transform.eulerAngles = Vector3.zero;
				}
				else
				{
					// For the left hand, types other than NONE and MOM keep their current local
					// position, and only the rotation is reset.
					if(currentCharacter.CharType == CharController.CharacterType.NONE)
					{
						transform.localPosition = new Vector3(0.055f, 0.016f, transform.localPosition.z);
					}
					else if(currentCharacter.CharType == CharController.CharacterType.MOM)
					{
						transform.localPosition = new Vector3(0.065f, -0.04f, transform.localPosition.z);
					}
					transform.eulerAngles = Vector3.zero;
				}

				
			}
			else if(stanceType == CharController.StanceTypes.SITTING)
			{
				if(inRightHand)
				{
					if(currentCharacter.CharType == CharController.CharacterType.NONE)
					{
						transform.localPosition = new Vector3(-0.047f, 0.123f, transform.localPosition.z);
					}
					else if(currentCharacter.CharType == CharController.CharacterType.MOM)
					{
						transform.localPosition = new Vector3(-0.04f, 0.05f, transform.localPosition.z);
					}
					else
					{
						transform.localPosition = new Vector3(-0.04f, 0f, transform.localPosition.z);
					}
					transform.eulerAngles = new Vector3(0, 0, rightHandSitting);
				}
				else
				{
					if (currentCharacter.CharType == CharController.CharacterType.NONE)
					{
						transform.localPosition = new Vector3(0.053f, 0.027f, transform.localPosition.z);
					}
					else if (currentCharacter.CharType == CharController.CharacterType.MOM)
					{
						transform.localPosition = new Vector3(0.032f, 0.032f, transform.localPosition.z);
					}
					transform.eulerAngles = new Vector3(0, 0, leftHandSitting);
				}
			}
		}

		void scaleTeenKid(float teen,float kid)
		{
			// A negative factor marks the mirrored hand: teen = -0.75 gives (-0.75, 0.75, 1),
			// which flips x and keeps the height positive. Types other than these four are not
			// rescaled.
			if(currentCharacter.CharType == CharController.CharacterType.TEENBOY || currentCharacter.CharType == CharController.CharacterType.TEENGIRL)
			{
				if (teen < 0)
				{
					transform.localScale = new Vector3(teen, teen * -1, 1);
				}
				else
				{
					transform.localScale = new Vector3(teen, teen, 1);
				}
			}
			else if (currentCharacter.CharType == CharController.CharacterType.BOY || currentCharacter.CharType == CharController.CharacterType.GIRL)
			{
				if (kid < 0)
				{
					transform.localScale = new Vector3(kid, kid * -1, 1);
				}
				else
				{
					transform.localScale = new Vector3(kid, kid, 1);
				}
			}


		}
	}
}
