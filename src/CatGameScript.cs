/*
 * Plays through the children of Level one at a time. Holding the left mouse button grows that
 * level's ball; once its scale passes 0.6, a black screen fades in and the next child is shown, or
 * die(1) is called after the last one. A collision with an object whose name contains "Pisici"
 * while the button is held shrinks the ball and costs a life, and having no lives left ends the
 * game with die(0).
 */
using UnityEngine;
using System.Collections;

using DG.Tweening;

using EduUtils.Events;
using EduUtils.Visual;
using EduUtils.Interface;
using EduUtils.GameUtil;
using EduUtils.Text;
using EduUtils.Common;

using EduUtils.Sound;

public class CatGameScript : MainGameScript {
    public AudioClip ClickFX;
    public AudioClip BadFX;
    public LifeHUD lifeHud;

    public ObjectSequence Level;
    private GameObject Ball;
    public float scaleIndex;
    public float speed;
    public GameObject BlackScreen;
    private bool canClick;
    private bool isEnd;
    public bool actived = true;
    public int lvlIndex = -1;
    private bool doSound = true;

    private SoundManager sManager;
    private SoundClip ClickFXClip, BadFXClip;


    void Start () {
        SoundManager.reset();
        sManager = SoundManager.getInstance();

        ClickFXClip = sManager.addSound(ClickFX, "SFX");
        BadFXClip = sManager.addSound(BadFX, "SFX");
        DoStart();
    }

    public void DoStart () {
        scaleIndex = 0;
        // lvlIndex starts at -1, so the first call shows child 0.
        lvlIndex++;
        Level.setCurrentChildIndex(lvlIndex);

        Ball = Level.CurrentChild.transform.GetChild(0).gameObject;
        // The handler is attached to each level's own ball as it becomes current.
        Ball.GetOrAddComponent<ColliderEventSystem>().ColliderEntered += BallColliderEntered;

        BlackScreen.GetComponent<SpriteRenderer>().DOFade(0.0f, 0.2f).SetDelay(0.5f);
        canClick = true;
    }

    private void BallColliderEntered(ColliderEventSystem eventTarget, Collider2D other){
        if(isEnd){
            return;
        }
        if(other.name.Contains("Pisici") && actived){
            Ball.transform.DOScale(0.1f, 0.1f);
            scaleIndex = 0f;
            Debug.Log("BAD");
            sManager.Play(BadFXClip);
            if (lifeHud.decreaseLifes() <= 0) {
				StopAllCoroutines ();
                isEnd = true;
                die(0);
			}
        }
    }


    void Update () {
        if(isEnd){
            return;
        }
        if (Input.GetMouseButton (0) && canClick) {
            if(doSound){
                    sManager.Play(ClickFXClip);
                    doSound = false;
            }
            // Growth speeds up while the button is held: scaleIndex is 0 on the first frame, so
            // nothing grows, then 0.05, 0.10 and so on, each times speed and the frame time.
            if (Ball.transform.localScale.x <= 0.6f) {
                actived = true;
                Ball.transform.localScale += new Vector3 (scaleIndex, scaleIndex) * speed * Time.deltaTime;
                scaleIndex += 0.05f;
            } else {
                // Clearing canClick here keeps the fade and DoNext from being started again on
                // later frames.
                canClick = false;
                BlackScreen.GetComponent<SpriteRenderer>().DOFade(1f, 0.2f).SetDelay(0.2f).OnComplete(()=>DoNext());
            }
        } else {
            actived = false;
            doSound = true;
        }
    }

    private void DoNext(){
        canClick = false;
        StartCoroutine (CreateInstance ());
    }

    IEnumerator CreateInstance () {
        yield return new WaitForSeconds(0.2f);
        // With three children, the game ends once lvlIndex 2 finishes.
        if(lvlIndex>=Level.transform.childCount-1){
            canClick = false;
            isEnd = true;
            Level.gameObject.SetActive(false);
            Debug.Log("END GAME GOOD!");
            die(1);
        }else{
            DoStart();
        }		
        
    }
}
