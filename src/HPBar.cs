/*
 * Gives a dino a floating health bar. Start instantiates a copy of the HPBarSlider prefab under
 * the PlayUI object and loads the power sprites, and Update keeps the copy over the dino on
 * screen. The other methods read or lower the slider value, destroying bar and dino together once
 * damage reaches the current value.
 */
using UnityEngine;
using UnityEngine.UI;

public partial class HPBar : MonoBehaviour {

    private int updateCounter;

    private Sprite[] power_images;

    public GameObject HPBarSlider;
    private GameObject dinoSlider;

    // Use this for initialization
    void Start () {
        updateCounter = 0;
        dinoSlider = Instantiate (HPBarSlider);
        dinoSlider.transform.SetParent (GameObject.Find ("PlayUI").transform);
        power_images = Resources.LoadAll<Sprite> ("dino_power_image");
    }

    // Update is called once per frame
    void Update () {
        moveHPBar();
    }

    private void moveHPBar() {

        // Set slider under the dino at some height
        updateCounter += 1;
        // Moves only on every 30th frame, for example frames 30, 60 and 90, with the counter reset
        // each time.
        if ( dinoSlider != null && updateCounter % 30 == 0) {
            Vector2 hpPosition = Camera.main.WorldToScreenPoint(gameObject.transform.position);
            hpPosition.y += Screen.height / 15;
            dinoSlider.GetComponent<RectTransform> ().transform.position = hpPosition;
            updateCounter = 0;
        }
    }

    public void setPowerImage(int dinoIndex) {
        if (dinoSlider != null) {
            Image[] dinoSliderImg = dinoSlider.GetComponentsInChildren<Image>();
            // Takes the third Image found under the bar and sprite dinoIndex - 1, so dinoIndex
            // counts from 1 like the roster in Globals.
            dinoSliderImg[2].sprite = power_images[dinoIndex-1];
        }
    }

    public void setHPBarValue (int value) {
        if (dinoSlider != null) {
            dinoSlider.GetComponent<Slider> ().value = value;
        }
    }

    public int getHPBarValue () {
        if (dinoSlider != null) {
            return ((int)dinoSlider.GetComponent<Slider> ().value);
        } else {
            return (0);
        }
    }

    /// <summary>
    /// Returns the new HP, 0 once destroyed, or -1 if the bar is gone, and negative damage changes
    /// nothing. From 50, damage 20 leaves 30, while damage 50 is not below the value and destroys
    /// both.
    /// </summary>
    public int minusHPBarValue(int minusValue) {
        
        int hpValue = -1;

        // check for minus value
        if (minusValue < 0) {
            return getHPBarValue();
        }

        if (dinoSlider != null) {
            int myHPBarValue = ((int)dinoSlider.GetComponent<Slider>().value);
            if (myHPBarValue > minusValue) {
                myHPBarValue -= minusValue; // get Damaged
                dinoSlider.GetComponent<Slider> ().value = myHPBarValue;
                hpValue = (int)dinoSlider.GetComponent<Slider> ().value;
            } else {
                hpValue = 0; // the dino is deleted
                // The bar is parented under PlayUI, not the dino, so it must be destroyed
                // separately.
                Destroy (dinoSlider);
                Destroy (gameObject);
            }
        }
        return (hpValue);
    }

    public int minusHPBarValue() {
        
        int hpValue = -1;

        if (dinoSlider != null) {
            int myHPBarValue = ((int)dinoSlider.GetComponent<Slider>().value);
            // Fixed damage of 34: from 100 a dino goes to 66, then 32, then is destroyed on the
            // third hit.
            if (myHPBarValue > 34) {
                myHPBarValue -= 34; // get Damaged
                dinoSlider.GetComponent<Slider> ().value = myHPBarValue;
                hpValue = (int)dinoSlider.GetComponent<Slider> ().value;
            } else {
                hpValue = 0; // the dino is deleted
                Destroy (dinoSlider);
                Destroy (gameObject);
            }
        }
        return (hpValue);
    }
}
