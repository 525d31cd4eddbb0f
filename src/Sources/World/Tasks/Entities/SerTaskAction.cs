/*
 * Holds one task action as a type tag plus a fixed set of generic slots (three strings, one float,
 * five ints, one bool). Named properties read and write those slots, and toJSON writes only the
 * slots that hold non-default values. Several properties share a slot, so each instance carries
 * only the values its action uses, and writing one alias overwrites the others in the same slot.
 * The fields are also marked for Unity serialization, so the same slots back both the inspector
 * data and the JSON round trip through toJSON and fromJSON.
 */
using System;
using UnityEngine;

namespace Sources.World.Tasks.Entities
{
	[System.Serializable]
    public class SerTaskAction: JSONSupport
    {
        /// <summary>
        /// Stored as key "t". Nothing in this class ties a property to a type, so reading an alias
        /// the action never set returns whatever its slot holds.
        /// </summary>
        public TaskActionType type;
        /// <summary>
        /// Strings start empty rather than null, and toJSON skips empty strings, so an untouched
        /// string slot round-trips to empty.
        /// </summary>
        [SerializeField] private string valString1 = string.Empty;
        [SerializeField] private string valString2 = string.Empty;
        [SerializeField] private string valString3 = string.Empty;
        [SerializeField] private float valFloat1;
        [SerializeField] private int valInt1;
        [SerializeField] private int valInt2;
        [SerializeField] private int valInt3;
        [SerializeField] private int valInt4;
        [SerializeField] private int valInt5;
        [SerializeField] private bool valBool1;

        /// <summary>
        /// dialogId, isoId, trackId and stateId all alias valString1; setting any one of them
        /// changes what the other three return.
        /// </summary>
        public string dialogId
        {
            get
            {
                return this.valString1;
            }
            set
            {
                this.valString1 = value;
            }
        }
        public string heroId
        {
            get
            {
                return this.valString2;
            }
            set
            {
                this.valString2 = value;
            }
        }

        public string isoId
        {
            get
            {
                return this.valString1;
            }
            set
            {
                this.valString1 = value;
            }
        }

        public string trackId
        {
            get
            {
                return this.valString1;
            }
            set
            {
                this.valString1 = value;
            }
        }

        public string stateId
        {
            get
            {
                return this.valString1;
            }
            set
            {
                this.valString1 = value;
            }
        }

        /// <summary>
        /// prizeCoins, serverId1, someTimeLaterMode and walkTargetAction all alias valInt1.
        /// </summary>
        public int prizeCoins
        {
            get
            {
                return this.valInt1;
            }
            set
            {
                this.valInt1 = value;
            }
        }

        public int serverId1
        {
            get
            {
                return this.valInt1;
            }
            set
            {
                this.valInt1 = value;
            }
        }

        /// <summary>
        /// serverId2 shares valInt2 with chestCoinsIcon.
        /// </summary>
        public int serverId2
        {
            get
            {
                return this.valInt2;
            }
            set
            {
                this.valInt2 = value;
            }
        }
        public int someTimeLaterMode
        {
            get
            {
                return this.valInt1;
            }
            set
            {
                this.valInt1 = value;
            }
        }

        /// <summary>
        /// blocked, animated and parallel are one flag: all three read and write valBool1.
        /// </summary>
        public bool blocked
        {
            get
            {
                return this.valBool1;
            }
            set
            {
                this.valBool1 = value;
            }
        }

        public bool animated
        {
            get
            {
                return this.valBool1;
            }
            set
            {
                this.valBool1 = value;
            }
        }

        public bool parallel
        {
            get
            {
                return this.valBool1;
            }
            set
            {
                this.valBool1 = value;
            }
        }

        /// <summary>
        /// serverId3 shares valInt3 with timerTime and chestCoinsText.
        /// </summary>
        public int serverId3
        {
            get
            {
                return this.valInt3;
            }
            set
            {
                this.valInt3 = value;
            }
        }

        public int serverId4
        {
            get
            {
                return this.valInt4;
            }
            set
            {
                this.valInt4 = value;
            }
        }

        public int price
        {
            get
            {
                return this.valInt5;
            }
            set
            {
                this.valInt5 = value;
            }
        }

        public float time
        {
            get
            {
                return this.valFloat1;
            }
            set
            {
                this.valFloat1 = value;
            }
        }

        public int timerTime
        {
            get
            {
                return this.valInt3;
            }
            set
            {
                this.valInt3 = value;
            }
        }

        public string actionId
        {
            get
            {
                return this.valString3;
            }
            set
            {
                this.valString3 = value;
            }
        }
        /// <summary>
        /// These enum views over int slots cast without a range check, so an int from JSON that
        /// matches no enum member comes back as an unnamed enum value.
        /// </summary>
        public ChestCoins_Icon chestCoinsIcon
        {
            get
            {
                return (ChestCoins_Icon)this.valInt2;
            }
            set
            {
                this.valInt2 = (int)value;
            }
        }

        public ChestCoins_Text chestCoinsText
        {
            get
            {
                return (ChestCoins_Text)this.valInt3;
            }
            set
            {
                this.valInt3 = (int)value;
            }
        }

        public Sources.World.Map.Walking.WalkTargetAction walkTargetAction
        {
            get
            {
                return (Sources.World.Map.Walking.WalkTargetAction)this.valInt1;
            }
            set
            {
                this.valInt1 = (int)value;
            }
        }
		
        /// <summary>
        /// Always writes "t", and writes each other slot only when it differs from its default (0,
        /// null or empty string, false). Example: with valInt1 = 5, valBool1 = true and everything
        /// else at default, the result is {"t": type, "i1": 5, "b1": 1}. A slot holding 0 therefore
        /// looks the same in JSON as one never set.
        /// </summary>
        public override JSONObject toJSON()
		{
			JSONObject rez = new JSONObject();

			rez.set("t", (int)type);

			if(valFloat1 != 0)
				rez.set("f1", valFloat1);

			if (valInt1 != 0)
				rez.set("i1", valInt1);
            
			if (valInt2 != 0)
				rez.set("i2", valInt2);
			
			if (valInt3 != 0)
				rez.set("i3", valInt3);

			if (valInt4 != 0)
				rez.set("i4", valInt4);

			if (valInt5 != 0)
				rez.set("i5", valInt5);

			if (!string.IsNullOrEmpty(valString1))
				rez.set("s1", valString1);

			if (!string.IsNullOrEmpty(valString2))
				rez.set("s2", valString2);

			if (!string.IsNullOrEmpty(valString3))
				rez.set("s3", valString3);

			// The flag is stored as the presence of "b1"; false is encoded by leaving the key out.
			if (valBool1) {
				rez.set("b1", 1);
			}
			return rez;
		}

		/// <summary>
		/// Assigns only the slots whose keys are present. Missing keys leave the field as it was: a
		/// fresh instance keeps its defaults, but a reused instance keeps its earlier values.
		/// </summary>
		public override void fromJSON(JSONObject obj)
		{
			this.type = (TaskActionType)obj.getInt("t");
			if(obj.hasKey("f1"))
				this.valFloat1 = obj.getFloat("f1");

			if (obj.hasKey("i1"))
				this.valInt1 = obj.getInt("i1");

			if (obj.hasKey("i2"))
				this.valInt2 = obj.getInt("i2");

			if (obj.hasKey("i3"))
				this.valInt3 = obj.getInt("i3");

			if (obj.hasKey("i4"))
				this.valInt4 = obj.getInt("i4");

			if (obj.hasKey("i5"))
				this.valInt5 = obj.getInt("i5");

			if (obj.hasKey("s1"))
				this.valString1 = obj.getString("s1");

			if (obj.hasKey("s2"))
				this.valString2 = obj.getString("s2");

			if (obj.hasKey("s3"))
				this.valString3 = obj.getString("s3");

			// Only the key's presence matters; its stored value is not read, so any "b1" entry
			// sets the flag.
			if (obj.hasKey("b1")) {
				this.valBool1 = true;
			}
		}
	}
}
