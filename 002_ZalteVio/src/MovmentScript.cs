/*
 * Scrolls a level element leftwards each frame at a speed scaled by the game's speed, and checks
 * its children against the helicopter's collider to apply effects: score, extra life,
 * invincibility, a loop, damage or a bounce. At start the object clones itself into a hidden
 * template (InObject) and strips its own renderer, collider and animator, so it becomes an empty
 * container. In Update, at each time listed in ActiveSpawnTimmer, it instantiates a copy of that
 * template as a new child. NoChild objects skip this and act as a single bouncer. Rest restores
 * children for a new run, and ClearField hides what lies far ahead of the helicopter.
 */
using Rapid;
using System.Collections.Generic;
using UnityEngine;

public class MovmentScript : MonoBehaviour
{
    public Transform Heli;
    public HelicopterGame Game;
    /// <summary>
    /// Subtracted from local x every frame after being multiplied by Game.Delta and Game.GameSpeed,
    /// so a positive value moves the object left.
    /// </summary>
    public float movmentSpeed;
    /// <summary>
    /// Kind of each spawned House child, read from HouseList by spawn order. In the House collision
    /// loop, child i is matched to HouseList[i], which holds only because children are appended in
    /// the same order they are spawned.
    /// </summary>
    public enum TypeHouse
    {
        Star,
        SInvi,
        SLife,
        SLoop,
        Damage,
        Bunch,
        SLoopInvis,
        RingBack,
        IconInvi,
        IconLife,
        IconLoop
    }
    /// <summary>
    /// Chooses which spawn, movement and collision branches Update runs for this object.
    /// </summary>
    public enum TypeInfo
    {
        House,
        Star,
        Bird,
        cloud,
        pad,
        RedStar,
        GreenStar,
        GroundStuf,
        TripelStar
    }
    public TypeInfo Type;
    /// <summary>
    /// Indexed by child index in the Calamity and Bird loops, so it needs at least as many entries
    /// as there are children. A slot counts as empty once its sound object has been destroyed.
    /// </summary>
    public List<AudioSource> CurrentASource = new List<AudioSource>();
    /// <summary>
    /// Spawn times compared with Game.GameTimmer and used strictly in order through CurrentSpawnID,
    /// at most one per frame. Example: with [1, 3], the first spawn happens once the timer passes
    /// 1, and the next entry is then checked against 3.
    /// </summary>
    public List<float> ActiveSpawnTimmer;
    /// <summary>
    /// Also indexes HouseList and SpriteList while spawning, so entry n of those lists describes
    /// the n-th spawned child.
    /// </summary>
    public int CurrentSpawnID = 0;
    public AudioClip StarSound;
    public AudioClip FailSound;
    public AudioClip JumpSound;
    /// <summary>
    /// Disabled copy of this object made by CheckInObject. It keeps the collider, renderer and
    /// animator that the original loses, and every spawned child is instantiated from it.
    /// </summary>
    public GameObject InObject;
    public List<TypeHouse> HouseList;
    public List<Sprite> SpriteList;
    public bool Inited = false;
    public bool Spawned = false;
    /// <summary>
    /// Strength passed to HeliMovment.Jump when the helicopter is bounced upward; DownBunch is the
    /// matching strength for a downward bounce.
    /// </summary>
    public float UpBunch = 1.2f;
    public float DownBunch = -0.9f;
    /// <summary>
    /// When true, the NoChild bouncer uses the fixed Up flag for direction instead of comparing its
    /// height with the helicopter's.
    /// </summary>
    public bool DirectionDependentBunch = false;
    public bool NoChild;
    public bool Up;
    public bool Calamity = false;
    public bool Thunder = false;
    public bool Pad = false;
    public bool Down = false;
    public bool Bird = false;
    public bool WaterObj = false;
    /// <summary>
    /// Captured in Start after CheckInObject; Rest puts the object back to this x.
    /// </summary>
    public Vector3 OrgPosition;
    /// <summary>
    /// Parallel to Animfloat: entry i is the flash animator of House child i, and Animfloat[i] is
    /// how many seconds it stays visible.
    /// </summary>
    public List<Animator> Anim = new List<Animator>();
    public List<float> Animfloat = new List<float>();
    public List<RuntimeAnimatorController> AnConList = new List<RuntimeAnimatorController>();
    /// <summary>
    /// Sound of the last NoChild bounce. While it is still playing, no new bounce sound starts, so
    /// overlapping frames make one sound, not one per frame.
    /// </summary>
    private AudioSource CurrentASourceNoCHild;
    /// <summary>
    /// Scales the ClearField distances in steps of 400 units.
    /// </summary>
    public float ClearDistanceToGoal = 0f;
    /// <summary>
    /// Another MovmentScript whose child i is pushed 0.3 back in z when pickup i is taken, so it
    /// needs at least as many children as the pickups that reach it.
    /// </summary>
    public MovmentScript IconOb;
    void Start()
    {
        // The template must exist before OrgPosition is read and before any spawn in Update.
        CheckInObject();
        OrgPosition = transform.position;
    }
    /// <summary>
    /// Creates the template only once, because it exits when InObject is already set. NoChild, Pad
    /// and cloud objects never get a template: they move themselves and never spawn children.
    /// </summary>
    void CheckInObject()
    {
        if (!InObject && !NoChild && !Pad && Type != TypeInfo.cloud)
        {
            // The clone is made before the Destroy calls below, so it still carries this object's
            // collider, renderer, animator and children. It is placed at x -500.
            InObject = (GameObject)Instantiate(this.gameObject, new Vector3(-500f, 0f, 0f), Quaternion.identity);
            if (WaterObj)
            {
                // Sets the beachball sprite on the template for water objects; if that fails, only
                // a log message is written and the clone is still used.
                if (!InObject.GetComponent<Rapid.Sprites.Sprite>().SetType("beachball_01"))
                {
                    Debug.Log("VARFÖR??????");
                }
            }
            // Deactivating the clone keeps its copied MovmentScript from starting and cloning
            // again; that script is then removed so only this object drives the spawns.
            InObject.SetActive(false);
            Destroy(transform.collider);
            Destroy(transform.GetComponent<SpriteRenderer>());
            Destroy(transform.GetComponent<Animator>());
            Destroy(InObject.GetComponent<MovmentScript>());
            // Only the first child of the container is removed; the template keeps its own copy.
            if (this.gameObject.transform.childCount > 0)
            {
                Destroy(this.gameObject.transform.GetChild(0).gameObject);
            }
            // Moves the template into this object's parent so its coordinates match those of the
            // spawned copies.
            InObject.transform.parent = this.transform.parent;
        }

    }
    public void Init()
    {
        transform.localScale = transform.localScale;
        Inited = true;
        // Inited unlocks the spawn branch of Update. Calling CheckInObject here means the template
        // exists even when Init runs before Start; if it already exists, the call does nothing.
        CheckInObject();
    }

    // Update is called once per frame
    void Update()
    {
        bool CanUpdate = false;
        // Countdown for Thunder flashes that the Damage hit sets to 0.3 s. When an entry reaches
        // zero, the animator and its sprite are hidden and the entry stays at 0 until the next
        // hit.
        for (int i = 0; i < Animfloat.Count; i++)
        {
            if (Animfloat[i] > 0f)
            {
                Animfloat[i] -= Time.deltaTime;
                if (Animfloat[i] <= 0f)
                {
                    Animfloat[i] = 0f;
                    Anim[i].enabled = false;
                    Anim[i].GetComponent<SpriteRenderer>().enabled = false;
                }
            }
        }

        // Moves each child's box collider to follow the current crow animation frame, identified
        // by sprite name. Frame 02 also starts the jump sound when the child is between 400 units
        // behind and 700 units ahead of the helicopter. Frame 01 clears the slot, so the sound can
        // play again on the next cycle.
        if (Calamity)
        {
            for (int i = 0; i < transform.childCount; i++)
            {
                if (transform.GetChild(i).GetComponent<SpriteRenderer>().sprite.name == "crow_sprites_01")
                {
                    transform.GetChild(i).GetComponent<BoxCollider>().center = new Vector3(0f, -1f, 0f);
                    if (CurrentASource[i])
                    {
                        CurrentASource[i] = null;
                    }
                }
                if (transform.GetChild(i).GetComponent<SpriteRenderer>().sprite.name == "crow_sprites_02")
                {
                    transform.GetChild(i).GetComponent<BoxCollider>().center = new Vector3(0f, -0.5f, 0f);
                    if (!CurrentASource[i])
                    {
                        if ((transform.GetChild(i).position.x - Heli.transform.position.x) > -400f)
                        {
                            if ((transform.GetChild(i).position.x - Heli.transform.position.x) < 700f)
                            {

                                CurrentASource[i] = PlayAudioClipParent3D(JumpSound, Camera.main.transform, 1f);
                            }
                        }
                    }
                }
                if (transform.GetChild(i).GetComponent<SpriteRenderer>().sprite.name == "crow_sprites_03")
                {
                    transform.GetChild(i).GetComponent<BoxCollider>().center = new Vector3(0f, 1f, 0f);
                }
                if (transform.GetChild(i).GetComponent<SpriteRenderer>().sprite.name == "crow_sprites_04")
                {
                    transform.GetChild(i).GetComponent<BoxCollider>().center = new Vector3(0f, 1.75f, 0f);
                }
            }
        }
        // Plays the jump sound on the "All_6_0" frame in the same x window. The slot is never
        // cleared here, so a new sound can start only after the previous sound object is destroyed
        // at the end of its clip.
        if (Bird)
        {
            for (int i = 0; i < transform.childCount; i++)
            {
                if (transform.GetChild(i).GetComponent<SpriteRenderer>().sprite.name == "All_6_0")
                {
                    if (!CurrentASource[i])
                    {
                        if ((transform.GetChild(i).position.x - Heli.transform.position.x) > -400f)
                        {
                            if ((transform.GetChild(i).position.x - Heli.transform.position.x) < 700f)
                            {

                                CurrentASource[i] = PlayAudioClipParent3D(JumpSound, Camera.main.transform, 1f);
                            }
                        }
                    }
                }
            }
        }

        // Nothing moves or spawns while the helicopter's StartBool is true. Without a helicopter,
        // the flag is set anyway.
        if (Heli)
        {
            if (!Heli.GetComponent<HeliMovment>().StartBool)
            {
                CanUpdate = true;
            }
        }
        else
        {
            CanUpdate = true;
        }


        // A NoChild object is a bouncer that never spawns: it scrolls itself and pushes the
        // helicopter away on contact, using either its own collider or that of its first child.
        if (NoChild && CanUpdate)
        {
            // Movement stops whenever Game.GameTimmer is exactly zero.
            if (Game.GameTimmer != 0f)
            {
                transform.localPosition -= new Vector3(movmentSpeed * Game.Delta * Game.GameSpeed, 0f, 0f);
            }
            if (this.gameObject.collider)
            {
                // Once MovmentHitted is set, this path ignores all later contacts while the flag
                // stays true; this script never sets it back to false.
                if (!Heli.GetComponent<HeliMovment>().MovmentHitted)
                {
                    // Cheap distance check before the bounds test: go on only when the
                    // helicopter's x lies between 500 units behind this object and 640 units ahead
                    // of it. Example: at x 1000, helicopter positions from 500 to 1640 pass.
                    if (transform.position.x - 500f < Heli.position.x)
                    {
                        if (transform.position.x + 640f > Heli.position.x)
                        {
                            if (this.gameObject.collider.bounds.Intersects(Heli.collider.bounds))
                            {
                                Heli.GetComponent<HeliMovment>().MovmentHitted = true;
                                if (!CurrentASourceNoCHild)
                                {
                                    CurrentASourceNoCHild = PlayAudioClipParent3D(JumpSound, Camera.main.transform, 1f);
                                }
                                // With a fixed direction, an upward bounce first cancels any
                                // negative DragforceDown, and a downward bounce cancels any
                                // positive one, so the jump does not work against the current
                                // drag. A downward bounce also sets DonTJump.
                                if (DirectionDependentBunch)
                                {
                                    if (Up)
                                    {
                                        if (Heli.GetComponent<HeliMovment>().DragforceDown < 0f)
                                        {
                                            Heli.GetComponent<HeliMovment>().DragforceDown = 0f;
                                        }
                                        Heli.GetComponent<HeliMovment>().Jump(UpBunch);
                                    }
                                    else
                                    {
                                        if (Heli.GetComponent<HeliMovment>().DragforceDown > 0f)
                                        {
                                            Heli.GetComponent<HeliMovment>().DragforceDown = 0f;
                                        }
                                        Heli.GetComponent<HeliMovment>().Jump(DownBunch);
                                        Heli.GetComponent<HeliMovment>().DonTJump = true;
                                    }
                                }
                                else
                                {
                                    // Otherwise the direction comes from height: when this object
                                    // is above the helicopter's sprite, the helicopter is pushed
                                    // down; when it is level or below, it is pushed up.
                                    if ((transform.position.y - Heli.GetComponentInChildren<SpriteRenderer>().transform.position.y) > 0f)
                                    {
                                        if (Heli.GetComponent<HeliMovment>().DragforceDown < 0f)
                                        {
                                            Heli.GetComponent<HeliMovment>().DragforceDown = 0f;
                                        }
                                        Heli.GetComponent<HeliMovment>().Jump(DownBunch);
                                        Heli.GetComponent<HeliMovment>().DonTJump = true;
                                    }
                                    else
                                    {
                                        if (Heli.GetComponent<HeliMovment>().DragforceDown > 0f)
                                        {
                                            Heli.GetComponent<HeliMovment>().DragforceDown = 0f;
                                        }
                                        Heli.GetComponent<HeliMovment>().Jump(UpBunch);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            else if (transform.childCount > 0 && transform.GetChild(0).collider)
            {
                if (transform.GetChild(0).position.x - 300f < Heli.position.x)
                {
                    if (transform.GetChild(0).position.x + 440f > Heli.position.x)
                    {
                        if (transform.GetChild(0).collider.bounds.Intersects(Heli.collider.bounds))
                        {
                            if (!CurrentASourceNoCHild)
                            {
                                CurrentASourceNoCHild = PlayAudioClipParent3D(JumpSound, Camera.main.transform, 1f);
                            }
                            if (DirectionDependentBunch)
                            {
                                if (Up)
                                {
                                    if (Heli.GetComponent<HeliMovment>().DragforceDown < 0f)
                                    {
                                        Heli.GetComponent<HeliMovment>().DragforceDown = 0f;
                                    }
                                    Heli.GetComponent<HeliMovment>().Jump(UpBunch);
                                }
                                else
                                {
                                    if (Heli.GetComponent<HeliMovment>().DragforceDown > 0f)
                                    {
                                        Heli.GetComponent<HeliMovment>().DragforceDown = 0f;
                                    }
                                    Heli.GetComponent<HeliMovment>().Jump(DownBunch);
                                    Heli.GetComponent<HeliMovment>().DonTJump = true;
                                }
                            }
                            else
                            {
                                if ((transform.position.y - Heli.GetComponentInChildren<SpriteRenderer>().transform.position.y) > 0f)
                                {
                                    if (Heli.GetComponent<HeliMovment>().DragforceDown < 0f)
                                    {
                                        Heli.GetComponent<HeliMovment>().DragforceDown = 0f;
                                    }
                                    Heli.GetComponent<HeliMovment>().Jump(DownBunch);
                                    Heli.GetComponent<HeliMovment>().DonTJump = true;
                                }
                                else
                                {
                                    if (Heli.GetComponent<HeliMovment>().DragforceDown > 0f)
                                    {
                                        Heli.GetComponent<HeliMovment>().DragforceDown = 0f;
                                    }
                                    Heli.GetComponent<HeliMovment>().Jump(UpBunch);
                                }
                            }
                        }
                    }
                }
            }
        }
        else if (CanUpdate && Inited)
        {
            // The extra length check stops spawning once every listed time has been used.
            if (CurrentSpawnID < ActiveSpawnTimmer.Count && ActiveSpawnTimmer[CurrentSpawnID] < Game.GameTimmer)
            {
                // While Game.SpawnPad is set, nothing is spawned, but the spawn entry is still
                // used up by the increment below.
                if (!Game.SpawnPad)
                {
                    // The copy is parented to this object's parent first, to set its local
                    // position, and then to this object, which keeps its world position. It ends
                    // up at world x 800, at this object's height and depth.
                    if (Type == TypeInfo.Star)
                    {
                        transform.localRotation = Quaternion.identity;
                        Spawned = true;
                        GameObject pp = (GameObject)Instantiate(InObject);
                        pp.SetActive(true);
                        pp.transform.parent = transform.parent;
                        pp.transform.localPosition = new Vector3(5f, 0f, transform.localPosition.z);
                        pp.transform.parent = transform;
                        pp.transform.localScale = new Vector3(1f, 1f, 1f);
                        pp.transform.position = new Vector3(800f, transform.position.y, transform.position.z);
                    }
                    else if (Type == TypeInfo.House)
                    {
                        GameObject pp = (GameObject)Instantiate(InObject);
                        pp.SetActive(true);
                        pp.transform.parent = transform.parent;
                        pp.transform.localPosition = new Vector3(5f, 0f, transform.localPosition.z);
                        pp.transform.parent = transform;
                        if (WaterObj)
                        {
                            pp.GetComponent<Rapid.Sprites.Sprite>().SetType("beachball_01");
                            // Water copies get the beachball sprite and a SinMovment component,
                            // initialised with the copy's position at this moment, before the move
                            // to x 800 below.
                            pp.AddComponent<SinMovment>().Init(pp.transform.position);
                        }
                        if (!Calamity)
                        {
                            pp.transform.localRotation = Quaternion.identity;
                        }
                        pp.transform.localScale = new Vector3(1.5f, 1.5f, 1.5f);
                        pp.transform.position = new Vector3(800f, transform.position.y, transform.position.z);
                        // Each Thunder spawn adds one animator and one timer, which keeps Anim and
                        // Animfloat in step with the child index used by the Damage hit.
                        if (Thunder)
                        {
                            Anim.Add(pp.transform.GetChild(0).GetComponent<Animator>());
                            Animfloat.Add(0f);
                        }
                        // The three icon kinds are drawn at double size and use AnConList entries
                        // 0, 1 and 2, so that list needs at least three controllers.
                        if (HouseList[CurrentSpawnID] == TypeHouse.IconInvi)
                        {
                            pp.transform.localScale = new Vector3(2f, 2f, 1f);
                            pp.AddComponent<Animator>().runtimeAnimatorController = AnConList[0];
                        }
                        if (HouseList[CurrentSpawnID] == TypeHouse.IconLife)
                        {
                            pp.transform.localScale = new Vector3(2f, 2f, 1f);
                            pp.AddComponent<Animator>().runtimeAnimatorController = AnConList[1];
                        }
                        if (HouseList[CurrentSpawnID] == TypeHouse.IconLoop)
                        {
                            pp.transform.localScale = new Vector3(2f, 2f, 1f);
                            pp.AddComponent<Animator>().runtimeAnimatorController = AnConList[2];
                        }
                        if (!WaterObj)
                        {
                            // If SpriteList has fewer entries than there are spawns, the first
                            // sprite is used, so non-water houses need at least one sprite.
                            if (SpriteList.Count > CurrentSpawnID)
                            {
                                pp.GetComponent<SpriteRenderer>().sprite = SpriteList[CurrentSpawnID];
                            }
                            else
                            {
                                pp.GetComponent<SpriteRenderer>().sprite = SpriteList[0];
                            }
                        }
                        // SLoopInvis children are hidden and have no collider; RingBack children
                        // stay visible but have no collider. Neither reaches the collision loop,
                        // which skips disabled colliders, and Rest keeps them that way.
                        if (HouseList[CurrentSpawnID] == TypeHouse.SLoopInvis)
                        {
                            pp.GetComponent<SpriteRenderer>().enabled = false;
                            pp.collider.enabled = false;
                        }
                        if (HouseList[CurrentSpawnID] == TypeHouse.RingBack)
                        {
                            pp.collider.enabled = false;
                        }
                    }
                    else
                    {
                        // Any other type moves the object itself back to local x 5 instead of
                        // spawning a child.
                        transform.localPosition = new Vector3(5f, transform.localPosition.y, transform.localPosition.z);
                    }
                }
                CurrentSpawnID++;
            }


            if (Type != TypeInfo.pad)
            {
                if (Game.GameTimmer != 0f)
                {
                    transform.localPosition -= new Vector3(movmentSpeed * Game.Delta * Game.GameSpeed, 0f, 0f);
                }
                // Spins each star child around y by movmentSpeed × deltaTime × 250 degrees per
                // frame. Example: with a speed of 1, that is 250 degrees per second.
                if (Spawned && Type == TypeInfo.Star)
                {
                    for (int i = 0; i < transform.childCount; i++)
                    {
                        Quaternion fff = transform.GetChild(i).localRotation;
                        fff.eulerAngles -= new Vector3(0f, movmentSpeed * Time.deltaTime * 250f, 0f);
                        transform.GetChild(i).localRotation = fff;
                    }
                }
            }
            else
            {
                // The pad scrolls only while it is still ahead of the helicopter. Once the
                // helicopter reaches its x, it stops and sets Game.LevelClear on every frame after
                // that.
                if (Heli.transform.position.x < transform.position.x)
                {
                    if (Game.GameTimmer != 0f)
                    {
                        transform.localPosition -= new Vector3(movmentSpeed * Game.Delta * Game.GameSpeed, 0f, 0f);
                    }
                }
                else
                {
                    Game.LevelClear = true; 
                }
            }

            // Wraps endless scenery: below local x -5, the object jumps back to 5. Ground pieces
            // keep their height; clouds get a random height between 1.3 and 2.
            if (Type == TypeInfo.cloud || Type == TypeInfo.GroundStuf)
            {
                if (transform.localPosition.x < -5f)
                {
                    if (Type == TypeInfo.GroundStuf)
                    {
                        transform.localPosition = new Vector3(5f, transform.localPosition.y, transform.localPosition.z);
                    }
                    else
                    {
                        transform.localPosition = new Vector3(5f, UnityEngine.Random.Range(1.3f, 2f), transform.localPosition.z);
                    }
                }
            }

            if (Type == TypeInfo.House)
            {
                for (int i = 0; i < transform.childCount; i++)
                {
                    // Each child must have a collider. Turning the collider off on contact makes
                    // each pickup count only once.
                    if (transform.GetChild(i).collider.enabled)
                    {
                        // Quick x window of 145 units on each side before the exact bounds test.
                        if (transform.GetChild(i).position.x - 145f < Heli.position.x)
                        {
                            if (transform.GetChild(i).position.x + 145f > Heli.position.x)
                            {
                                if (Heli.collider.bounds.Intersects(transform.GetChild(i).collider.bounds))
                                {
                                    transform.GetChild(i).collider.enabled = false;
                                    if (HouseList[i] == TypeHouse.Star)
                                    {
                                        Game.Sore++;
                                        Game.UpdateProgPos();
                                        Game.AddEffects = true;
                                        PlayAudioClipParent3D(StarSound, Camera.main.transform, 1f);
                                    }
                                    else if (HouseList[i] == TypeHouse.IconInvi)
                                    {
                                        // The icon kinds are only hidden here; their effect comes
                                        // from the S kinds.
                                        transform.GetChild(i).gameObject.SetActive(false);
                                    }
                                    else if (HouseList[i] == TypeHouse.IconLife)
                                    {
                                        transform.GetChild(i).gameObject.SetActive(false);
                                    }
                                    else if (HouseList[i] == TypeHouse.IconLoop)
                                    {
                                        transform.GetChild(i).gameObject.SetActive(false);
                                    }
                                    else if (HouseList[i] == TypeHouse.SLife)
                                    {
                                        // Life goes up only while it is below 5, so the cap is 5.
                                        // The move toward the pickup and the effects still happen
                                        // when the cap is reached.
                                        if (Game.Life < 5)
                                        {
                                            Game.Life++;
                                            Game.UpdateLife();
                                            Heli.GetComponent<HeliMovment>().StartBlink = true;
                                        }
                                        // Target height = the pickup's position plus the offset
                                        // from the helicopter's first child to its root, so the
                                        // visible child ends up level with the pickup. HeliMovment
                                        // receives the old and wanted y and the MoveYPosbool flag,
                                        // plus drag 0.5 and a jump delay of 0.8.
                                        Vector3 Wantted = transform.GetChild(i).position + (Heli.position - Heli.GetChild(0).position);
                                        Heli.GetComponent<HeliMovment>().OldYPos = Heli.position.y;
                                        Heli.GetComponent<HeliMovment>().WantedYPos = Wantted.y;
                                        Heli.GetComponent<HeliMovment>().MoveYPosbool = true;
                                        Game.AddEffects = true;
                                        PlayAudioClipParent3D(StarSound, Camera.main.transform, 1f);
                                        // Nudges the matching child of IconOb 0.3 back in z.
                                        IconOb.transform.GetChild(i).localPosition += new Vector3(0f, 0f, 0.3f);
                                        Heli.GetComponent<HeliMovment>().DragforceDown = 0.5f;
                                        Heli.GetComponent<HeliMovment>().DilayJump = 0.8f;
                                    }
                                    else if (HouseList[i] == TypeHouse.SInvi)
                                    {
                                        Heli.GetComponent<HeliMovment>().Aura.SetActive(true);
                                        Heli.GetChild(0).GetComponent<Animator>().runtimeAnimatorController = Heli.GetComponent<HeliMovment>().Invi;
                                        // A positive DamagedTimmer blocks the Damage hit below, so
                                        // this gives 5.9 s of invincibility.
                                        Heli.GetComponent<HeliMovment>().DamagedTimmer = 5.9f;
                                        PlayAudioClipParent3D(StarSound, Camera.main.transform, 1f);
                                        Vector3 Wantted = transform.GetChild(i).position + (Heli.position - Heli.GetChild(0).position);
                                        Heli.GetComponent<HeliMovment>().OldYPos = Heli.position.y;
                                        Heli.GetComponent<HeliMovment>().WantedYPos = Wantted.y;
                                        Heli.GetComponent<HeliMovment>().MoveYPosbool = true;
                                        Game.AddEffects = true;
                                        IconOb.transform.GetChild(i).localPosition += new Vector3(0f, 0f, 0.3f);
                                        Heli.GetComponent<HeliMovment>().DragforceDown = 0.5f;
                                        Heli.GetComponent<HeliMovment>().DilayJump = 0.8f;
                                    }
                                    else if (HouseList[i] == TypeHouse.SLoop)
                                    {
                                        // Starts the loop: HeliMovment gets the current position,
                                        // a 2.5 s StarTimmer and StarLoop. Unlike the other
                                        // pickups, no jump delay is set.
                                        FIndStarList();
                                        Vector3 Wantted = transform.GetChild(i).position + (Heli.position - Heli.GetChild(0).position);
                                        Heli.GetComponent<HeliMovment>().OldYPos = Heli.position.y;
                                        Heli.GetComponent<HeliMovment>().WantedYPos = Wantted.y;
                                        Heli.GetComponent<HeliMovment>().MoveYPosbool = true;
                                        Game.AddEffects = true;
                                        IconOb.transform.GetChild(i).localPosition += new Vector3(0f, 0f, 0.3f);
                                        Heli.GetComponent<HeliMovment>().DragforceDown = 0.5f;
                                    }
                                    else if (HouseList[i] == TypeHouse.Damage)
                                    {
                                        // Damage applies only when DamagedTimmer has run out.
                                        // Setting it to 0.7 after a hit gives a short grace
                                        // period, and this code puts no lower limit on Life.
                                        if (Heli.GetComponent<HeliMovment>().DamagedTimmer <= 0f)
                                        {
                                            if (Thunder)
                                            {
                                                // Uses Anim[i] and Animfloat[i], which exist only
                                                // when Thunder is set, matching this guard.
                                                Anim[i].enabled = true;
                                                Anim[i].GetComponent<SpriteRenderer>().enabled = true;
                                                Animfloat[i] = 0.3f;
                                            }
                                            Heli.GetComponent<HeliMovment>().DamagedSprite(Thunder);
                                            Heli.GetComponent<HeliMovment>().DamagedTimmer = 0.7f;
                                            Game.Life--;
                                            Game.UpdateLife();
                                            PlayAudioClipParent3D(FailSound, Camera.main.transform, 1f);
                                        }
                                    }
                                    else if (HouseList[i] == TypeHouse.Bunch)
                                    {
                                        // Re-enables its own collider so a Bunch child can bounce
                                        // the helicopter again on later contacts. Drag is reset to
                                        // 0 before the jump.
                                        transform.GetChild(i).collider.enabled = true;
                                        Heli.GetComponent<HeliMovment>().DragforceDown = 0f;
                                        // For either value of DirectionDependentBunch, the
                                        // direction here comes from the child's height versus the
                                        // helicopter's root: a child above pushes down and sets
                                        // DonTJump; otherwise it pushes up.
                                        if (DirectionDependentBunch)
                                        {
                                            if ((transform.GetChild(i).position.y - Heli.position.y) > 0f)
                                            {
                                                Heli.GetComponent<HeliMovment>().Jump(DownBunch);
                                                Heli.GetComponent<HeliMovment>().DonTJump = true;
                                            }
                                            else
                                            {
                                                Heli.GetComponent<HeliMovment>().Jump(UpBunch);
                                            }
                                        }
                                        else
                                        {
                                            if ((transform.GetChild(i).position.y - Heli.position.y) > 0f)
                                            {
                                                Heli.GetComponent<HeliMovment>().Jump(DownBunch);
                                                Heli.GetComponent<HeliMovment>().DonTJump = true;
                                            }
                                            else
                                            {
                                                Heli.GetComponent<HeliMovment>().Jump(UpBunch);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // Star children have no x window. A star that is hit is deactivated, so it is skipped
            // from then on, and it also sets Game.StarScore.
            if (Type == TypeInfo.Star)
            {
                for (int i = 0; i < transform.childCount; i++)
                {
                    if (transform.GetChild(i).gameObject.activeSelf)
                    {
                        if (Heli.collider.bounds.Intersects(transform.GetChild(i).collider.bounds))
                        {
                            transform.GetChild(i).gameObject.SetActive(false);
                            Game.Sore++;
                            Game.UpdateProgPos();
                            Game.AddEffects = true;
                            Game.StarScore = true;
                            PlayAudioClipParent3D(StarSound, Camera.main.transform, 1f);
                        }
                    }
                }
            }
            if (Type == TypeInfo.pad)
            {
                // Touching the pad's own collider sets Game.Victory on every frame of overlap.
                if (Heli.collider.bounds.Intersects(this.collider.bounds))
                {
                    Game.Victory = true;
                }
            }
        }
    }
    /// <summary>
    /// Hands the loop start to HeliMovment: the helicopter's current position, a 2.5 s timer and
    /// the StarLoop flag.
    /// </summary>
    private void FIndStarList()
    {
        Heli.GetComponent<HeliMovment>().Pos = Heli.position;
        Heli.GetComponent<HeliMovment>().StarTimmer = 2.5f;
        Heli.GetComponent<HeliMovment>().StarLoop = true;
    }
    /// <summary>
    /// Restores children for a new run. Colliders come back except on SLoopInvis and RingBack,
    /// renderers except on SLoopInvis, and inactive children are activated again. Children with no
    /// HouseList entry are fully restored. Spawned children keep their local x but get y and z set
    /// to 0. The object goes back to its starting x.
    /// </summary>
    public void Rest()
    {
        for (int i = 0; i < transform.childCount; i++)
        {
            if (transform.GetChild(i).collider)
            {
                if (HouseList.Count > i)
                {
                    if (HouseList[i] != TypeHouse.SLoopInvis && HouseList[i] != TypeHouse.RingBack)
                    {
                        transform.GetChild(i).collider.enabled = true;
                    }
                }
                else
                {
                    transform.GetChild(i).collider.enabled = true;
                }
            }
            if (transform.GetChild(i).GetComponent<SpriteRenderer>())
            {
                if (HouseList.Count > i)
                {
                    if (HouseList[i] != TypeHouse.SLoopInvis)
                    {
                        transform.GetChild(i).GetComponent<SpriteRenderer>().enabled = true;
                    }
                }
                else
                {
                    transform.GetChild(i).GetComponent<SpriteRenderer>().enabled = true;
                }
            }
            if (!transform.GetChild(i).gameObject.activeSelf)
            {
                transform.GetChild(i).gameObject.SetActive(true);
            }
            if (!NoChild)
            {
                transform.GetChild(i).localPosition = new Vector3(transform.GetChild(i).localPosition.x, 0f, 0f);
            }
        }
        transform.position = new Vector3(OrgPosition.x, transform.position.y, transform.position.z);
    }
    /// <summary>
    /// Orders transforms by distance to the helicopter, nearest first. It never returns 0, so equal
    /// distances come back as 1.
    /// </summary>
    private int SortByName(Transform o1, Transform o2)
    {
        return (o1.position - Heli.position).magnitude < (o2.position - Heli.position).magnitude ? -1 : 1;
    }
    /// <summary>
    /// Hides every child more than 25 + ClearDistanceToGoal × 400 units ahead of the helicopter and
    /// turns off its collider. Example: ClearDistanceToGoal 1 gives 425 units. The whole object is
    /// hidden when it is more than 8 + the same term ahead.
    /// </summary>
    public void ClearField()
    {
        for (int i = 0; i < transform.childCount; i++)
        {
            if (transform.GetChild(i).position.x - Heli.position.x > 25f + (ClearDistanceToGoal * 400f))
            {
                transform.GetChild(i).gameObject.SetActive(false);
                if (transform.GetChild(i).collider)
                {
                    transform.GetChild(i).collider.enabled = false;
                }
            }
        }
        if (transform.position.x - Heli.position.x > 8f+(ClearDistanceToGoal* 400f))
        {
            this.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// The transform parameter hides the component's own transform inside this method. The sound
    /// object is attached to that transform at zero offset, heard fully up to 300 units, and fades
    /// linearly beyond that. It is destroyed after one clip length, and after that the returned
    /// reference compares equal to null, which is what lets callers start the sound again. The clip
    /// must not be null, since its length is read.
    /// </summary>
    private AudioSource PlayAudioClipParent3D(AudioClip clip, Transform transform, float volume)
    {
        GameObject audioObject = new GameObject("One shot audio");
        audioObject.transform.parent = transform;
        audioObject.transform.localPosition = Vector3.zero;
        AudioSource audioSource = audioObject.AddComponent<AudioSource>();
        audioSource.clip = clip;
        audioSource.volume = volume;
        audioSource.minDistance = 300f;
        audioSource.rolloffMode = AudioRolloffMode.Linear;
        audioSource.Play();
        Destroy(audioObject, clip.length);
        return audioSource;
    }
}
