/*
 * Two button handlers each flip a private flag. One shows the animation button only while the
 * joint flag is off. The other drives the animator's "cutterOn" bool, so repeated clicks alternate
 * between states.
 */
using UnityEngine;
using UnityEngine.UI;

public class MachineAnimationHandler : MonoBehaviour
{
    public Button JointButton;

    public Button AnimationButton;

    GameObject OtherGameObject;
    public Sprite OnJointimg;
    public Sprite OffJointimg;

    public Slider Healthbar;

    bool isJoint = true;

    bool isAnimate = true;



    public Animator anim;

    // Start is called before the first frame update
    void Start()
    {


        
    }

    public void JointUnjointbtn()
    {
        if (isJoint== true)
        {
            isJoint = false;
            AnimationButton.gameObject.SetActive(true);
        }
        else
        {
            isJoint = true;
            AnimationButton.gameObject.SetActive(false);

        }
        print(isJoint);
    }

    public void Animaterbtnclick()
    {
        if (isAnimate == true)
        {
            // isAnimate starts true, so the first click turns the cutter on and clears the flag,
            // and the next click turns it off.
            anim.SetBool("cutterOn", true);
            isAnimate = false;
        }
        else
        {
            isAnimate = true;
            anim.SetBool("cutterOn", false);

        }
        print(isAnimate);
    }

   
}
