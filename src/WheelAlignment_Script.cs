/*
 * Keeps a visual wheel on its WheelCollider and drives that collider's grip from the ground below.
 * Each Update sets friction stiffness from the tire setting and a cached surface code, raycasts
 * down to place and spin the wheel, and classifies the hit object, caching the code per object. It
 * then emits slip particles or sprites through the game manager and writes slip values into the
 * car's arrays at wheelIndex. getSurface is a second stiffness path with an e-brake cut on rear
 * wheels; Start must resolve manager and car first.
 */
using UnityEngine;

public class WheelAlignment_Script : MonoBehaviour
{
    public WheelCollider CorrespondingCollider;
    public bool rearWheel;
    public bool rightWheel = true;

    /// <summary>
    /// Base stiffnesses captured once in Start; later stiffness is always computed from these, so
    /// rewriting the collider's friction each frame never compounds.
    /// </summary>
    float ColliderGripF;
    float ColliderGripS;
    TerrainScript terrScript;
    public GameObject SlipPrefab;
    public GameObject[] SlipPrefabs;

    public GameObject slipTarmac;
    public GameObject slipDirt;
    public GameObject slipSnow;
    float RotationValue;

    public bool onGround = false;

    public PlayerCar_Script parentCar;
    public MainLoop_Script gameManager;
    public int wheelIndex;

    public float tweak_eBrakeStiffMul = 0.8f;

    /// <summary>
    /// Surface codes: 3 terrain (default), 5 tarmac, 4 gravel, 2 "icey"; they index the car's grip
    /// tables.
    /// </summary>
    int wheelSurface;
    int wheelMapXY;
    GameObject terrainObj;
    GameObject myTerrain;
    float[,,] terrainAlphamaps;
    float numTerrainTex;
    int gripTex;
    float alphaMapMethod;

    public float xOffset;

    GameObject hitObj;
    int hitObjSurf = -1;

    // Use this for initialization
    void Start()
    {
        // The terrain is found by exact name and its TerrainScript is read below, so both must
        // exist.
        terrainObj = GameObject.Find("TERRAIN_DevilsPeak");

        if (terrainObj == null)
        {
            Debug.LogError("ERROR couldnt find terrain object, null");
        }
        terrScript = terrainObj.GetComponent<TerrainScript>();
        if (terrScript == null)
        {
            Debug.Log("ERROR TerrainScript: not found !");
        }

        //if we're on computer
        if (MainLoop_Script.iOS == false)
        {
            myTerrain = null;
        }
        if (terrScript.iOS_terrain == false)
        {
        }

        Debug.Log("terrain alphaMapMethod = " + alphaMapMethod);
        Debug.Log("numTerrainTex = " + numTerrainTex);

        if (gameManager == null)
        {
            GameObject g = GameObject.Find("GAME_MANAGER");

            if (g == null)
            {
                Debug.LogError("wheelAlignmentScript  couldnt find game manager !!!");
            }

            gameManager = g.GetComponent<MainLoop_Script>();

            if (gameManager == null)
            {
                Debug.LogError("wheelAlignmentScript couldnt find gamemanager script !!!");
            }
        }

        // parentCar always comes from the manager, replacing any Inspector value.
        parentCar = gameManager.playerCar;

        // An authored stiffness of 1 gives bases of 2.8 forward and 3.8 sideways.
        ColliderGripF = CorrespondingCollider.forwardFriction.stiffness * 2.8f;
        ColliderGripS = CorrespondingCollider.sidewaysFriction.stiffness * 3.8f;

        Debug.Log("exit start() WheelAlignment_Script");
    }

    // Update is called once per frame
    void Update()
    {
        #region ground check and compute wheelSurface
        float stiffMulTerr = 0.7f;
        // Uses the surface cached by the previous frame's raycast, since this frame's ray comes
        // later; before any hit gripTex keeps its prior value, 0 at first.
        if (hitObjSurf > -1)
        {
            gripTex = hitObjSurf;
        }

        int tireSetting = gameManager.mod_tire;

        // Cars without tire tuning use their fixed tire instead of the player's choice.
        if (parentCar.carScript.tuneTires == false)
        {
            tireSetting = parentCar.carScript.fixedTire;
        }

        // 0 picks TerrainGrip, 1 TerrainGripDirt, 2 TerrainGripGravel, 3 TerrainGripIce; any other
        // value falls back to the dirt table.
        if (tireSetting == 1)
        {
            stiffMulTerr = parentCar.TerrainGripDirt[gripTex];

        }
        else if (tireSetting == 2)
        {
            stiffMulTerr = parentCar.TerrainGripGravel[gripTex];
        }
        else if (tireSetting == 3)
        {
            stiffMulTerr = parentCar.TerrainGripIce[gripTex];
        }
        else if (tireSetting == 0)
        {
            stiffMulTerr = parentCar.TerrainGrip[gripTex];
        }
        else
        {
            //unknown tire setting
            stiffMulTerr = parentCar.TerrainGripDirt[gripTex];
        }
        stiffMulTerr *= 0.75f;

        WheelFrictionCurve fFriction = CorrespondingCollider.forwardFriction;
        WheelFrictionCurve sFriction = CorrespondingCollider.sidewaysFriction;

        // Base 2.8, table value 1.0 scaled to 0.75, weight shift 1.2 and stiffAdd 0.1 give forward
        // 2.8·0.75·1.2 + 0.1 = 2.62; sideways gives 3.52.
        fFriction.stiffness = ColliderGripF * stiffMulTerr * parentCar.weightShift[wheelIndex];
        sFriction.stiffness = ColliderGripS * stiffMulTerr * parentCar.weightShift[wheelIndex];

        float stiffAdd = parentCar.stiffAdd;
        fFriction.stiffness += stiffAdd;
        sFriction.stiffness += stiffAdd;

        // WheelFrictionCurve is a struct, so the edited copies must be assigned back to take
        // effect.
        CorrespondingCollider.forwardFriction = fFriction;
        CorrespondingCollider.sidewaysFriction = sFriction;

        RaycastHit hit;

        Vector3 raySource = CorrespondingCollider.transform.TransformPoint(CorrespondingCollider.center);

        int layerMask = ~((1 << 4) | (1 << 14));//all layers except 4 (water) and 14

        // The ray reaches suspension plus radius below the collider centre; on a hit the wheel
        // centre sits one radius above the contact, shifted sideways by xOffset.
        if (Physics.Raycast(raySource, -CorrespondingCollider.transform.up, out hit, CorrespondingCollider.suspensionDistance + CorrespondingCollider.radius, layerMask))
        {
            transform.position = hit.point + CorrespondingCollider.transform.up * CorrespondingCollider.radius + xOffset * CorrespondingCollider.transform.right;
            onGround = true;

            int newWheelSurface;
            newWheelSurface = 3;//terrain

            if (hit.transform.gameObject.name.Contains("tarmac"))
            {
                newWheelSurface = 5;
            }
            else
            if (hit.transform.gameObject.name.Contains("icey "))
            {
                newWheelSurface = 2;
            }
            else
            if (hit.transform.gameObject.name.Contains("gravel"))
            {
                newWheelSurface = 4;
            }

            //ignore continue running check if same object
            if (hit.transform.gameObject == hitObj)
            {
                // Staying on the same object reuses its cached code and skips the material lookup.
                newWheelSurface = hitObjSurf;
            }
            else
            {
                hitObj = hit.transform.gameObject;

                //from the name, default dirt
                hitObjSurf = newWheelSurface;
                //renderer
                MeshRenderer rend = hitObj.GetComponent(typeof(MeshRenderer)) as MeshRenderer;


                // On a new object the material name, if present, overrides the name-based code,
                // checked tarmac, gravel, icey in that order.
                if (rend != null && rend.material != null)
                {
                    string matName = rend.material.name;

                    if (matName.Contains("tarmac"))
                    {
                        hitObjSurf = newWheelSurface = 5;
                    }
                    else
                    if (matName.Contains("gravel"))
                    {
                        hitObjSurf = newWheelSurface = 4;
                    }
                    else
                    if (matName.Contains("icey"))
                    {
                        hitObjSurf = newWheelSurface = 2;
                    }
                }
            }

            wheelSurface = newWheelSurface;
            parentCar.wheelSurface[wheelIndex] = newWheelSurface;
        }
        else
        {
            // With no ground in reach the wheel hangs at full suspension extension.
            transform.position = raySource - CorrespondingCollider.transform.up * CorrespondingCollider.suspensionDistance + xOffset * CorrespondingCollider.transform.right;
            onGround = false;
        }

        transform.rotation = CorrespondingCollider.transform.rotation * Quaternion.Euler(RotationValue, CorrespondingCollider.steerAngle, 0);
        if (MainLoop_Script.gameState != 0)
        {
            // rpm × 360° / 60 s = rpm × 6 degrees per second, so 100 rpm adds 600°·deltaTime; spin
            // freezes while gameState is 0.
            RotationValue += CorrespondingCollider.rpm * 6 * Time.deltaTime;
        }

        WheelHit groundHit;
        CorrespondingCollider.GetGroundHit(out groundHit);
        #endregion
        #region slip effects
        if (!gameManager.paused)
        {
            // Effects start when either slip magnitude exceeds 7; while paused, emitters keep
            // their state.
            if (Mathf.Abs(groundHit.sidewaysSlip) > 7.0f || Mathf.Abs(groundHit.forwardSlip) > 7.0f)
            {
                if (gameManager.useUnityDirtFX)
                {
                    // (right.z, -right.x) turns the right axis a quarter turn in the ground plane:
                    // right (1,0,0) gives (0,0,-1), opposite the wheel's forward, so positive
                    // throttle throws backward.
                    Vector3 carVel = gameManager.carMove * 0.5f;
                    float sideThrow = gameManager.input_gas * 7.0f;
                    Vector3 throwVel;
                    throwVel.x = transform.right.z * sideThrow;
                    throwVel.y = Mathf.Abs(sideThrow) * 0.02f;
                    throwVel.z = -transform.right.x * sideThrow;

                    // One emitter runs: tarmac (5) with half the car velocity, terrain (3) dirt,
                    // and every other code, gravel and icey included, snow.
                    if (wheelSurface == 5)
                    {
                        slipSnow.particleEmitter.emit = false;
                        slipTarmac.particleEmitter.emit = true;
                        slipDirt.particleEmitter.emit = false;
                        slipTarmac.particleEmitter.worldVelocity = carVel;
                    }
                    else if (wheelSurface == 3)
                    {
                        slipSnow.particleEmitter.emit = false;
                        slipTarmac.particleEmitter.emit = false;
                        slipDirt.particleEmitter.emit = true;
                        slipDirt.particleEmitter.worldVelocity = throwVel + carVel * 0.9f;
                    }
                    else
                    {
                        slipSnow.particleEmitter.emit = true;
                        slipTarmac.particleEmitter.emit = false;
                        slipDirt.particleEmitter.emit = false;
                        slipSnow.particleEmitter.worldVelocity = throwVel + carVel * 0.5f;
                    }
                }
                else if (gameManager.device_slow == false)
                {
                    Vector3 spawnPos = groundHit.point;
                    // Integer Random.Range excludes its maximum, so this yields 2; surfaces with
                    // no branch below spawn this dirt sprite at the contact with fade 0.4.
                    int spriteIndex = Random.Range(2, 3);
                    float alphaFade = 0.4f;
                    float spriteRot = 0.0f;
                    bool rotated = false;
                    float dirtLift = 0.05f;
                    mySprite.spriteType sprType = mySprite.spriteType.sprite_dirt;

                    // Terrain spawns lifted dust 30% of the time, otherwise dirt; gravel spawns
                    // dirt (index 5) 65% of the time, otherwise dust (index 4); tarmac always
                    // spawns more opaque dust.
                    if (wheelSurface == 3)
                    {
                        if (Random.value > 0.7f)
                        {
                            sprType = mySprite.spriteType.sprite_dust;
                            spriteIndex = 3;
                            spriteRot = Random.value * 360.0f;
                            spawnPos.y += 0.3f + Random.value * 0.2f;
                            spawnPos.x += Random.Range(-0.2f, 0.2f);
                            spawnPos.z += Random.Range(-0.2f, 0.2f);
                            rotated = true;
                        }
                        else
                        {
                            spawnPos.y += dirtLift;
                            spriteIndex = Random.Range(2, 3);
                            sprType = mySprite.spriteType.sprite_dirt;
                        }
                    }
                    else if (wheelSurface == 4)
                    {
                        if (Random.value > 0.35f)
                        {
                            spawnPos.y += dirtLift;
                            sprType = mySprite.spriteType.sprite_dirt;
                            spriteIndex = 5;
                        }
                        else
                        {
                            sprType = mySprite.spriteType.sprite_dust;
                            spriteIndex = 4;
                            spriteRot = Random.value * 360.0f;
                            spawnPos.y += 0.3f + Random.value * 0.2f;
                            spawnPos.x += Random.Range(-0.2f, 0.2f);
                            spawnPos.z += Random.Range(-0.2f, 0.2f);
                            rotated = true;
                        }
                    }
                    else if (wheelSurface == 5)
                    {
                        sprType = mySprite.spriteType.sprite_dust;
                        spriteIndex = 4;
                        alphaFade = 0.75f;
                        spriteRot = Random.value * 360.0f;
                        spawnPos.y += 0.3f + Random.value * 0.2f;
                        spawnPos.x += Random.Range(-0.2f, 0.2f);
                        spawnPos.z += Random.Range(-0.2f, 0.2f);
                        rotated = true;
                    }

                    mySprite spr = gameManager.spawnSprite(sprType, spriteIndex, spawnPos, spriteRot, rotated);
                    if (spr != null)
                    {
                        //dirt clumps get thrown sideways from the wheel
                        if (sprType != mySprite.spriteType.sprite_dust)
                        {
                            // At carSpeed 50 speed is 35 - 18.5 = 16.5, times sin(1) ≈ 0.84 at
                            // full gas ≈ 13.9; zero gas gives no throw and negative gas throws the
                            // other way. Gravity -9 then pulls the clump down.
                            float throwSpeed = 35.0f;
                            throwSpeed -= gameManager.playerCar.carSpeed * 0.37f;
                            throwSpeed = Mathf.Clamp(throwSpeed, 2.0f, 35.0f);
                            throwSpeed *= Mathf.Sin(gameManager.input_gas);
                            Vector3 moveVel;
                            moveVel.x = transform.right.z * throwSpeed;
                            moveVel.y = Mathf.Abs(throwSpeed) * 0.03f;
                            moveVel.z = -transform.right.x * throwSpeed;
                            moveVel *= 0.8f + 0.4f * Random.value;
                            spr.SetMove(moveVel, new Vector3(0, -9.0f, 0));
                        }
                        spr.SetAlphaFade(alphaFade);
                    }
                }
            }
            else if (gameManager.useUnityDirtFX)
            {
                slipDirt.particleEmitter.emit = false;
                slipTarmac.particleEmitter.emit = false;
                slipSnow.particleEmitter.emit = false;
            }
        }
        #endregion

        //some values for physics ui sprites etc
        parentCar.slipWheels[wheelIndex] = groundHit.sidewaysSlip;
        // Slip values are written every frame, paused or not.
        parentCar.slipWheelsF[wheelIndex] = groundHit.forwardSlip;
    }

    /// <summary>
    /// Sets stiffness from TerrainGrip only, without the tire tables or Update's 0.75 scale, and
    /// stores the code in gripTex for the next Update. Returns wheelSurface when non-negative and
    /// the terrain branch is skipped, otherwise 3.
    /// </summary>
    public int getSurface()
    {
        int retVal = -1;//unknown 

        if (myTerrain != null && MainLoop_Script.iOS == false)
        {
        }
        else
        {
            retVal = 3;
            if (wheelSurface >= 0)
            {
                retVal = wheelSurface;
            }
        }

        wheelSurface = retVal;
        if (retVal < 0)
        {
            retVal = 3;//unknown-->terrain
        }

        WheelFrictionCurve fFriction = CorrespondingCollider.forwardFriction;
        WheelFrictionCurve sFriction = CorrespondingCollider.sidewaysFriction;
        fFriction.stiffness = ColliderGripF * parentCar.TerrainGrip[retVal] * parentCar.weightShift[wheelIndex];
        sFriction.stiffness = ColliderGripS * parentCar.TerrainGrip[retVal] * parentCar.weightShift[wheelIndex];

        //stiffAdd
        fFriction.stiffness += parentCar.stiffAdd;
        sFriction.stiffness += parentCar.stiffAdd;


        // With tweak 0.8 a rear stiffness of 2.1 drops to 1.68.
        if (parentCar.eBrakeOn)
        {
            if (rearWheel)
            {
                fFriction.stiffness *= tweak_eBrakeStiffMul;
                sFriction.stiffness *= tweak_eBrakeStiffMul;
            }
        }//end brake

        CorrespondingCollider.forwardFriction = fFriction;
        CorrespondingCollider.sidewaysFriction = sFriction;
        gripTex = retVal;

        return retVal;
    }



}
