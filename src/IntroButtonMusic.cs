using UnityEngine;

public class IntroButtonMusic : MonoBehaviour
{
    public Sprite onSp;
    public Sprite offSp;
    public Camera camera1;
    public bool isOn = true;
    // Start is called before the first frame update
    void Start()
    {
        // Applies the inspector's isOn at startup, so the icon and music match before any click.
        setTexture();
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    private void Click(){

        Debug.Log("setTexture "+isOn);
        isOn = !isOn;
        setTexture();
        
    }

    private void setTexture(){
        // Uses overrideSprite, leaving the Image's own sprite untouched.
        GetComponent<UnityEngine.UI.Image>().overrideSprite = isOn ? onSp : offSp;
        if(isOn){
            camera1.GetComponent<AudioSource>().UnPause();
        }else{
            camera1.GetComponent<AudioSource>().Pause();
        }
        
    }
}
