/*
 * Wraps an NGUI UIToggle with a CandyLabel. createCheckBox sets the title and the initial state,
 * the other methods read or write the toggle's value, and onChange raises signalCheckBoxClick.
 */
using UnityEngine;

public class CheckBox : MonoBehaviour {

    public CandyLabel checkBoxLabel;
    public UIToggle checkBox;

    public class Params {
        public string title = string.Empty;
        public bool is_checked = false;
    }



    public SignalVoid signalCheckBoxClick = new SignalVoid();



    public void createCheckBox( Params my_params ) {

        // An empty title keeps whatever text the label already has.
        if ( my_params.title.Length > 0 ) {
            checkBoxLabel.text = my_params.title;
        }
        
        if ( my_params.is_checked ) {
            check();
        } else {
            unCheck();
        }


    }

    public void check() {
        checkBox.value = true;
    }

    public void unCheck() {
        checkBox.value = false;
    }

    public void setValue( bool value ) {
        checkBox.value = value;
    }

    public bool isChecked() {
        return checkBox.value;
    }




    public void onChange() {
        signalCheckBoxClick.Invoke();
    }
}
