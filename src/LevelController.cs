/*
 * Turns a level's loose building pieces into a few merged render meshes and collider holders, and
 * tells other code through static events when the level is placed, ready, reset or destroyed.
 * Pieces are found by their exact or leading object names among the active children. StartLevel
 * waits for the end of a frame, raises the in-place event, runs Optimize if it has not run yet,
 * switches every gathered collider back on and then raises the ready event. Optimize calls one
 * combine method per piece kind; they share the four collider-holder fields and append to the
 * three lists, and each packs meshes through PackGameObjects, first per submesh slot and then into
 * one multi-material object. OrderCheckpoints numbers the level's checkpoints by placement depth
 * and then by distance along the course.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LevelController : MonoBehaviour
{
    /// <summary>
    /// Set by Optimize and checked by StartRoutine, so the merge runs only when it has not run yet.
    /// HideInInspector only hides the field; Unity still serializes it, so a level optimized and
    /// saved in the editor skips the merge when it starts.
    /// </summary>
    [HideInInspector]
    public bool optimized;

    /// <summary>
    /// Every collider that Optimize builds or keeps for the merged pieces. Optimize switches them
    /// all off, and StartRoutine switches them on again after the in-place event. Serialized like
    /// the flag above, so it survives with a saved, already optimized level.
    /// </summary>
    [HideInInspector]
    public List<Collider> allColliders;

    /// <summary>
    /// Merged render objects, one per piece kind found. The combine methods fill it, and Optimize
    /// replaces it with an empty list at the start of each run.
    /// </summary>
    [HideInInspector]
    public List<GameObject> allCombinedObjects;

    /// <summary>
    /// Moving or interactive parts, picked out by exact name after the merge. Optimize only gathers
    /// them here and does not merge or move them.
    /// </summary>
    [HideInInspector]
    public List<GameObject> allModifiedObjects;

    /// <summary>
    /// Shared holder for the box colliders of walls, plain floors and plain prisms. Whichever
    /// combine method needs it first creates it at the world origin. Optimize sets it back to null
    /// first, so each run builds a new one.
    /// </summary>
    private GameObject boxCollidersParent;
    /// <summary>
    /// Same role for the slippery floors and prisms. This holder is also tagged "slippery", and the
    /// tag applies to every collider on it.
    /// </summary>
    private GameObject boxCollidersSlipperyParent;
    /// <summary>
    /// Holds the pipe objects, which are kept only for their colliders once their meshes are
    /// merged. It is put on layer 13, unlike the other holders.
    /// </summary>
    private GameObject capsuleCollidersParent;
    /// <summary>
    /// Shared by bumps and roller nuts; both add rebuilt sphere colliders to it, so whichever runs
    /// first creates it.
    /// </summary>
    private GameObject sphereCollidersParent;

    /// <summary>
    /// Object count taken at the start of Optimize, before any piece is removed, so
    /// PrintObjectCount can show the before and after figures side by side.
    /// </summary>
    private int cacheObjectCount;

    /// <summary>
    /// Every level event passes the transform of the level that raised it. The events are static
    /// and shared by all LevelController instances, so the transform is how a handler tells levels
    /// apart.
    /// </summary>
    public delegate void LevelEventHandler(Transform levelTransform);

    /// <summary>
    /// Raised by SetInPlace, which StartRoutine calls at the end of the frame in which StartLevel
    /// ran. It goes out before any optimizing and before the gathered colliders are switched on.
    /// </summary>
    public static event LevelEventHandler LevelInPlaceEvent;


    /// <summary>
    /// Invoking an event that has no subscribers throws a NullReferenceException, hence the null
    /// check. The same pattern is used in each Fire method below. Being public and static, any code
    /// can raise the event.
    /// </summary>
    public static void FireLevelInPlace(Transform levelTransform)
    {
        if (LevelController.LevelInPlaceEvent != null)
        {
            LevelController.LevelInPlaceEvent(levelTransform);
        }
    }

    /// <summary>
    /// Raised by SetReady, the last step of StartRoutine, once Optimize has run and every collider
    /// in allColliders is enabled again.
    /// </summary>
    public static event LevelEventHandler LevelReadyEvent;


    public static void FireLevelReady(Transform levelTransform)
    {
        if (LevelController.LevelReadyEvent != null)
        {
            LevelController.LevelReadyEvent(levelTransform);
        }
    }

    /// <summary>
    /// Raised from OnAfterWorldReset each time EventManager signals the end of a world reset, once
    /// for every LevelController then subscribed.
    /// </summary>
    public static event LevelEventHandler LevelFinishResetEvent;


    public static void FireLevelFinishReset(Transform levelTransform)
    {
        if (LevelController.LevelFinishResetEvent != null)
        {
            LevelController.LevelFinishResetEvent(levelTransform);
        }
    }

    public static event LevelEventHandler LevelFinishedBeforeEvent;


    public static void FireLevelFinishedBefore(Transform levelTransform)
    {
        if (LevelController.LevelFinishedBeforeEvent != null)
        {
            LevelController.LevelFinishedBeforeEvent(levelTransform);
        }
    }

    /// <summary>
    /// Raised from OnDestroy, so handlers receive the transform of a level that is being torn down.
    /// </summary>
    public static event LevelEventHandler LevelDestroyEvent;


    public static void FireLevelDestroy(Transform levelTransform)
    {
        if (LevelController.LevelDestroyEvent != null)
        {
            LevelController.LevelDestroyEvent(levelTransform);
        }
    }

    /// <summary>
    /// Transform.Find with a plain name only looks at direct children, so a CameraFly nested deeper
    /// in the level is not removed here. Optimize later searches the whole scene for the same name.
    /// </summary>
    private void Awake()
    {
        Transform cameraFly = base.transform.Find("CameraFly");

        if (cameraFly != null)
        {
            Debug.Log("TEMPORARY: destroy cameraFly object ... de acolo vin warnigurile de missing reference");
            // Destroy takes effect at the end of the frame, unlike the DestroyImmediate used for
            // the same name in Optimize.
            UnityEngine.Object.Destroy(cameraFly.gameObject);
        }
    }

    /// <summary>
    /// The handler is added in Start and removed in OnDestroy. Removing a handler that was never
    /// added does nothing, so a level destroyed before its Start ran still unsubscribes without
    /// trouble.
    /// </summary>
    private void Start()
    {
        EventManager.AfterWorldResetEvent += OnAfterWorldReset;
    }

    /// <summary>
    /// EventManager's event is reached through the type, so it is static and would keep calling
    /// this destroyed controller without the removal. The destroy event goes out first, while the
    /// transform can still be passed to handlers.
    /// </summary>
    private void OnDestroy()
    {
        LevelController.FireLevelDestroy(base.transform);
        EventManager.AfterWorldResetEvent -= OnAfterWorldReset;
    }

    /// <summary>
    /// Turns EventManager's global reset signal into a per-level event that carries this level's
    /// transform.
    /// </summary>
    private void OnAfterWorldReset()
    {
        LevelController.FireLevelFinishReset(base.transform);
    }

    /// <summary>
    /// Runs StartRoutine as a coroutine of this component, so it stops if the game object is
    /// deactivated or destroyed before it finishes.
    /// </summary>
    public void StartLevel()
    {
        base.StartCoroutine(this.StartRoutine());
    }

    /// <summary>
    /// Waits until the current frame has rendered, then keeps a fixed order: in-place listeners run
    /// before the merge and while gathered colliders are still off, and ready listeners run after
    /// both. A level already optimized, for example one saved after an editor run, skips Optimize,
    /// and the loop below turns on the colliders that were disabled back then.
    /// </summary>
    private IEnumerator StartRoutine()
    {
        yield return new WaitForEndOfFrame();

        this.SetInPlace();

        if (!this.optimized)
        {
            this.Optimize();
        }

        // Optimize left every gathered collider off. All of them are switched on here together, in
        // the same step as the ready event, with no frame passing in between.
        foreach (Collider item in this.allColliders)
        {
            item.enabled = true;
        }

        this.SetReady();

        yield break;
    }

    /// <summary>
    /// Logs a three-step countdown one second apart. Run as a coroutine, it ends about three
    /// seconds after the first message.
    /// </summary>
    private IEnumerator StartCounter(string message)
    {
        Debug.Log(message + " in 3");
        yield return new WaitForSeconds(1f);
        Debug.Log(message + " in 2");
        yield return new WaitForSeconds(1f);
        Debug.Log(message + " in 1");
        yield return new WaitForSeconds(1f);
        yield break;
    }

    /// <summary>
    /// Public wrappers that raise the in-place and ready events for this level. StartRoutine uses
    /// them, and other callers can too without running the whole start sequence.
    /// </summary>
    public void SetInPlace()
    {
        LevelController.FireLevelInPlace(base.transform);
    }

    public void SetReady()
    {
        LevelController.FireLevelReady(base.transform);
    }

    /// <summary>
    /// Looks for "Level Start" first and falls back to "Level Start Old", both only as direct
    /// children. It returns null when neither exists, which GetLength treats as a missing end.
    /// </summary>
    public GameObject GetStartObject()
    {
        Transform start = base.transform.Find("Level Start");

        if (start == null)
        {
            start = base.transform.Find("Level Start Old");
        }

        if (start != null)
        {
            return start.gameObject;
        }

        return null;
    }

    /// <summary>
    /// Direct child only, with no fallback name, unlike the start lookup.
    /// </summary>
    public GameObject GetFinishObject()
    {
        Transform finish = base.transform.Find("Level Finish");

        if (finish != null)
        {
            return finish.gameObject;
        }

        return null;
    }

    /// <summary>
    /// Straight-line distance from start to finish, not the length of the course between them. The
    /// value -1 marks a level that lacks either end. Example: a start at (0,0,0) and a finish at
    /// (3,4,0) give 5.
    /// </summary>
    public float GetLength()
    {
        GameObject startObject = this.GetStartObject();
        GameObject finishObject = this.GetFinishObject();

        if (startObject == null || finishObject == null)
        {
            return -1f;
        }

        return Vector3.Distance(startObject.transform.position, finishObject.transform.position);
    }

    /// <summary>
    /// Removes a CameraFly found anywhere in the active scene, records the object count and the
    /// time, resets the three lists and the holders, then runs the combine methods. Each combine
    /// method scans the hierarchy again, so pieces destroyed by earlier calls are no longer found.
    /// Afterwards it gathers the moving parts, marks holders static and switches off every gathered
    /// collider.
    /// </summary>
    public void Optimize()
    {
        GameObject cameraFly = GameObject.Find("CameraFly");

        if (cameraFly != null)
        {
            // DestroyImmediate removes the object at once, before the hierarchy scans below. It
            // also works in edit mode, where Destroy is not allowed.
            UnityEngine.Object.DestroyImmediate(cameraFly);
        }

        // New lists, not cleared ones, so whatever an earlier run or saved data left behind is
        // dropped rather than added to.
        this.allColliders = new List<Collider>();
        this.allCombinedObjects = new List<GameObject>();
        this.allModifiedObjects = new List<GameObject>();

        // Counted before any combining, so PrintObjectCount can compare the count before the merge
        // with the count after it.
        this.CacheObjectCount();

        // Start time for the duration logged at the end. realtimeSinceStartup ignores time scale,
        // so the figure is wall-clock seconds.
        float realtimeSinceStartup = Time.realtimeSinceStartup;

        // The combine methods create a holder only when its field is null. Clearing the fields
        // here makes each run build new holders and stops it from adding to ones from a previous
        // run.
        boxCollidersParent = null;
        boxCollidersSlipperyParent = null;
        capsuleCollidersParent = null;
        sphereCollidersParent = null;

        this.CombineWalls();
        this.CombineFloors();
        this.CombineFloorsSlippery();
        this.CombineRampsFlat();
        this.CombineRampsCurved();
        this.CombineRampsCircular();
        this.CombinePipes();
        this.CombinePlatformBalanceNuts();
        this.CombineRollerNuts();
        this.CombineBumps();
        this.CombinePlatformHinge();
        this.CombineTrampoline();

        // Scanned after all combine calls, so merged pieces that were destroyed are gone from the
        // result. GetComponentsInChildren skips inactive objects by default.
        Transform[] children = base.gameObject.GetComponentsInChildren<Transform>();

        foreach (Transform child in children)
        {
            if (child != null)
            {
                // Exact, case-sensitive name matches only. A renamed copy, such as "Roller (1)",
                // is not gathered. Each branch adds the object when its name matches one of the
                // listed names and does nothing otherwise.
                if (child.gameObject.name == "FloorGateBack")
                {
                    allModifiedObjects.Add(child.gameObject);
                }
                else
                {
                    if (child.gameObject.name == "FloorGateForward")
                    {
                        allModifiedObjects.Add(child.gameObject);
                    }
                    else
                    {
                        if (child.gameObject.name == "Platform Balance")
                        {
                            allModifiedObjects.Add(child.gameObject);
                        }
                        else
                        {
                            if (child.gameObject.name == "Platform Hinge")
                            {
                                allModifiedObjects.Add(child.gameObject);
                            }
                            else
                            {
                                if (child.gameObject.name == "Platform Mobile")
                                {
                                    allModifiedObjects.Add(child.gameObject);
                                }
                                else
                                {
                                    if (child.gameObject.name == "Platform Mobile Slope")
                                    {
                                        allModifiedObjects.Add(child.gameObject);
                                    }
                                    else
                                    {
                                        if (child.gameObject.name == "Platform Mobile Slope Prisma 1")
                                        {
                                            allModifiedObjects.Add(child.gameObject);
                                        }
                                        else
                                        {
                                            if (child.gameObject.name == "Platform Mobile Slope Prisma 2")
                                            {
                                                allModifiedObjects.Add(child.gameObject);
                                            }
                                            else
                                            {
                                                if (child.gameObject.name == "Platform Mobile Slope Prisma 3")
                                                {
                                                    allModifiedObjects.Add(child.gameObject);
                                                }
                                                else
                                                {
                                                    if (child.gameObject.name == "Platform Mobile Slope Prisma 4")
                                                    {
                                                        allModifiedObjects.Add(child.gameObject);
                                                    }
                                                    else
                                                    {
                                                        if (child.gameObject.name == "Platform Temporary")
                                                        {
                                                            allModifiedObjects.Add(child.gameObject);
                                                        }
                                                        else
                                                        {
                                                            if (child.gameObject.name == "Crate push")
                                                            {
                                                                allModifiedObjects.Add(child.gameObject);
                                                            }
                                                            else
                                                            {
                                                                if (child.gameObject.name == "Roller")
                                                                {
                                                                    allModifiedObjects.Add(child.gameObject);
                                                                }
                                                                else
                                                                {
                                                                    if (child.gameObject.name == "Conveyor")
                                                                    {
                                                                        allModifiedObjects.Add(child.gameObject);
                                                                    }
                                                                    else
                                                                    {
                                                                        if (child.gameObject.name == "ConveyorSlope")
                                                                        {
                                                                            allModifiedObjects.Add(child.gameObject);
                                                                        }
                                                                        else
                                                                        {
                                                                            if (child.gameObject.name == "Propeller Hub Renderer")
                                                                            {
                                                                                allModifiedObjects.Add(child.gameObject);
                                                                            }
                                                                            else
                                                                            {
                                                                                if (child.gameObject.name == "Propeller Blade 0")
                                                                                {
                                                                                    allModifiedObjects.Add(child.gameObject);
                                                                                }
                                                                            }
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        // The holders are marked static only after every combine method has finished adding
        // colliders to them.
        if (boxCollidersParent != null)
        {
            boxCollidersParent.isStatic = true;
        }

        if (capsuleCollidersParent != null)
        {
            capsuleCollidersParent.isStatic = true;
        }

        if (sphereCollidersParent != null)
        {
            sphereCollidersParent.isStatic = true;
        }

        // Gathered colliders stay off until StartRoutine enables them after the in-place event. If
        // Optimize is called on its own, they stay off until other code turns them on.
        foreach (Collider collider in this.allColliders)
        {
            collider.enabled = false;
        }

        this.optimized = true;

        // Elapsed seconds with five decimals, e.g. "0.01234".
        Debug.Log("OPTIMIZED '" + base.name + "' in " + (Time.realtimeSinceStartup - realtimeSinceStartup).ToString("f5"));

        // Invoke takes the method name as a string, so renaming PrintObjectCount breaks this call
        // without a compile error. The count is logged a tenth of a second later.
        base.Invoke("PrintObjectCount", 0.1f);
    }

    /// <summary>
    /// Merges every active object named exactly "Wall" into one render object. Each unrotated
    /// wall's box collider is replaced by an equal box on the shared holder, and each rotated wall
    /// is kept only as a collider object.
    /// </summary>
    private void CombineWalls()
    {
        List<GameObject> objToCombine = new List<GameObject>();

        Transform[] children = base.gameObject.GetComponentsInChildren<Transform>();

        foreach (Transform child in children)
        {
            bool collected = false;

            if (child.name == "Wall")
            {
                objToCombine.Add(child.gameObject);
                collected = true;
            }

            // Each collected piece has its static flag cleared. Collider objects that are kept are
            // marked static again once they sit under a holder.
            if (collected)
            {
                child.gameObject.isStatic = false;
            }
        }

        if (objToCombine.Count > 0)
        {
            Debug.Log("Combine " + objToCombine.Count + " walls ...");

            // Created only when needed, so a level without walls, floors or prisms gets no empty
            // box holder. It is made at the world origin, and setting its parent keeps that world
            // pose, so the world-space centres set below land in the right place.
            if (boxCollidersParent == null)
            {
                boxCollidersParent = new GameObject("Box Colliders Combined");
                boxCollidersParent.transform.parent = base.transform;
                // Layer 11 is also used by the slippery and sphere holders and by several merged
                // objects; it is set on the holder because its colliders live there.
                boxCollidersParent.layer = 11;
            }

            // Two stages. First the slot-0 meshes of all walls are merged into one submesh, drawn
            // with the first wall's slot-0 material. Then that pack is packed again without
            // merging to give the final object. Example: 30 walls give one pack with one submesh,
            // and the final object has one submesh and one material.
            GameObject slotPack0 = this.PackGameObjects(objToCombine, 0);
            List<GameObject> slotPacks = new List<GameObject>
            {
                slotPack0
            };
            // The vertices are already in world space, because each piece's localToWorldMatrix
            // went into the combine, and the pack sits at the world origin. Parenting it to the
            // level keeps that pose, so the merged geometry stays where the walls were.
            GameObject combined = this.PackGameObjects(slotPacks, 0, false);
            combined.name = "Walls Combined";
            combined.transform.parent = base.transform;
            combined.GetComponent<MeshRenderer>().shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
            combined.isStatic = true;
            this.allCombinedObjects.Add(combined);

            // Walls without a BoxCollider are not touched by this loop.
            foreach (GameObject item in objToCombine)
            {
                BoxCollider boxCollider = item.GetComponent<BoxCollider>();

                if (boxCollider != null)
                {
                    // A wall with no rotation has an axis-aligned box, so a box on the holder with
                    // the same centre and scaled size can stand in for it, and the wall object is
                    // destroyed. Unity's Vector3 equality allows a tiny tolerance. Example: a box
                    // of size (1,1,1) on a wall with local scale (4, 0.5, 2) becomes a holder box
                    // of size (4, 0.5, 2).
                    if (item.transform.eulerAngles == Vector3.zero)
                    {
                        BoxCollider parentBoxCollider = boxCollidersParent.AddComponent<BoxCollider>();

                        // TransformPoint gives the box centre in world space, which here is also
                        // the holder's local space. The size uses only the wall's own localScale,
                        // not the scale of its parents.
                        parentBoxCollider.center = item.transform.TransformPoint(boxCollider.center);
                        parentBoxCollider.size = new Vector3(boxCollider.size.x * item.transform.localScale.x, boxCollider.size.y * item.transform.localScale.y, boxCollider.size.z * item.transform.localScale.z);
                        allColliders.Add(parentBoxCollider);

                        // The centre and size have already been copied, so the wall can go.
                        UnityEngine.Object.DestroyImmediate(item);
                    }
                    else
                    {
                        // A rotated wall keeps its own BoxCollider. Its mesh parts are removed
                        // because the merged mesh now draws it, and the object moves under the
                        // holder. Setting the parent keeps its world position and rotation.
                        UnityEngine.Object.DestroyImmediate(item.GetComponent<MeshFilter>());
                        UnityEngine.Object.DestroyImmediate(item.GetComponent<MeshRenderer>());

                        item.transform.parent = boxCollidersParent.transform;
                        item.isStatic = true;
                        allColliders.Add(item.GetComponent<BoxCollider>());
                    }
                }
            }

            // Only the intermediate pack is destroyed. The final object holds its own combined
            // mesh, which was read from the pack's mesh, not shared with it.
            DestroyPack(slotPack0);
        }
    }

    /// <summary>
    /// Handles two groups. Blocks and slopes are merged per submesh slot, 0 to 3. The four prism
    /// kinds are merged only when all four kinds are present.
    /// </summary>
    private void CombineFloors()
    {
        List<GameObject> blockFloors = new List<GameObject>();
        List<GameObject> prisms1Floors = new List<GameObject>();
        List<GameObject> prisms2Floors = new List<GameObject>();
        List<GameObject> prisms3Floors = new List<GameObject>();
        List<GameObject> prisms4Floors = new List<GameObject>();

        Transform[] children = base.gameObject.GetComponentsInChildren<Transform>();

        foreach (Transform child in children)
        {
            bool collected = false;

            // FloorBlock and FloorSlope go into one group and are merged as if they had the same
            // four slots. Each slot is drawn with the first floor's material for that slot.
            if (child.name == "FloorBlock" || child.name == "FloorSlope")
            {
                blockFloors.Add(child.gameObject);
                collected = true;
            }
            else
            {
                if (child.name == "FloorSlopePrism1")
                {
                    prisms1Floors.Add(child.gameObject);
                    collected = true;
                }
                else
                {
                    if (child.name == "FloorSlopePrism2")
                    {
                        prisms2Floors.Add(child.gameObject);
                        collected = true;
                    }
                    else
                    {
                        if (child.name == "FloorSlopePrism3")
                        {
                            prisms3Floors.Add(child.gameObject);
                            collected = true;
                        }
                        else
                        {
                            if (child.name == "FloorSlopePrism4")
                            {
                                prisms4Floors.Add(child.gameObject);
                                collected = true;
                            }
                        }
                    }
                }
            }

            if (collected)
            {
                child.gameObject.isStatic = false;
            }
        }

        if (blockFloors.Count > 0)
        {
            Debug.Log("Combine " + blockFloors.Count + " floors ...");

            if (boxCollidersParent == null)
            {
                boxCollidersParent = new GameObject("Box Colliders Combined");
                boxCollidersParent.transform.parent = base.transform;
                boxCollidersParent.layer = 11;
            }

            // One pack per slot, so every floor needs at least four submeshes, and the first floor
            // needs four materials. The second pass keeps the four packs as four submeshes of one
            // object, each drawn with its pack's material.
            GameObject slotPack0 = this.PackGameObjects(blockFloors, 0);
            GameObject slotPack1 = this.PackGameObjects(blockFloors, 1);
            GameObject slotPack2 = this.PackGameObjects(blockFloors, 2);
            GameObject slotPack3 = this.PackGameObjects(blockFloors, 3);
            List<GameObject> objToCombine = new List<GameObject>
            {
                slotPack0,
                slotPack1,
                slotPack2,
                slotPack3
            };
            GameObject combined = this.PackGameObjects(objToCombine, 0, false);
            combined.name = "Floors Combined";
            combined.transform.parent = base.transform;
            combined.GetComponent<MeshRenderer>().shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;

            combined.isStatic = true;

            this.allCombinedObjects.Add(combined);

            foreach (GameObject item in blockFloors)
            {
                BoxCollider boxCollider = item.GetComponent<BoxCollider>();

                if (boxCollider != null)
                {
                    // As with walls, an unrotated floor is replaced by a holder box with a
                    // matching centre and scaled size, and the floor object is destroyed.
                    if (item.transform.eulerAngles == Vector3.zero)
                    {
                        BoxCollider parentBoxCollider = boxCollidersParent.AddComponent<BoxCollider>();

                        parentBoxCollider.center = item.transform.TransformPoint(boxCollider.center);
                        parentBoxCollider.size = new Vector3(boxCollider.size.x * item.transform.localScale.x, boxCollider.size.y * item.transform.localScale.y, boxCollider.size.z * item.transform.localScale.z);
                        allColliders.Add(parentBoxCollider);

                        UnityEngine.Object.DestroyImmediate(item);
                    }
                    else
                    {
                        // Rotation only about Y, close to a multiple of 90. The test y % 90 below
                        // 1 accepts 90.4 (remainder 0.4) but rejects 89.6 (remainder 89.6). Such a
                        // floor still has an axis-aligned box, so it too becomes a holder box and
                        // is destroyed.
                        if (item.transform.eulerAngles.x == 0.0f && item.transform.eulerAngles.z == 0.0f && item.transform.eulerAngles.y % 90.0f < 1.0f)
                        {
                            // Angles below 45 or between 135 and 215 keep the box's X and Z as
                            // they are; others, such as 90 or 270, swap them. Example: size
                            // (2,1,6) at unit scale gives a holder box of (6,1,2) at y = 90 and
                            // stays (2,1,6) at y = 180.
                            if (Mathf.Abs(item.transform.eulerAngles.y) < 45 || (Mathf.Abs(item.transform.eulerAngles.y) > 135 && (Mathf.Abs(item.transform.eulerAngles.y) < 215)))
                            {
                                BoxCollider parentBoxCollider = boxCollidersParent.AddComponent<BoxCollider>();

                                parentBoxCollider.center = item.transform.TransformPoint(boxCollider.center);
                                parentBoxCollider.size = new Vector3(boxCollider.size.x * item.transform.localScale.x, boxCollider.size.y * item.transform.localScale.y, boxCollider.size.z * item.transform.localScale.z);
                                allColliders.Add(parentBoxCollider);
                            }
                            else
                            {
                                BoxCollider parentBoxCollider = boxCollidersParent.AddComponent<BoxCollider>();

                                parentBoxCollider.center = item.transform.TransformPoint(boxCollider.center);
                                // X and Z trade places, and each is still scaled by its own axis
                                // of localScale.
                                parentBoxCollider.size = new Vector3(boxCollider.size.z * item.transform.localScale.z, boxCollider.size.y * item.transform.localScale.y, boxCollider.size.x * item.transform.localScale.x);
                                allColliders.Add(parentBoxCollider);
                            }

                            // Destroyed once its collider has been copied in either branch.
                            UnityEngine.Object.DestroyImmediate(item);
                        }
                        else
                        {
                            // Any other rotation keeps the floor's own collider, the same way
                            // rotated walls are handled.
                            UnityEngine.Object.DestroyImmediate(item.GetComponent<MeshFilter>());
                            UnityEngine.Object.DestroyImmediate(item.GetComponent<MeshRenderer>());

                            item.transform.parent = boxCollidersParent.transform;
                            item.isStatic = true;
                            allColliders.Add(item.GetComponent<BoxCollider>());
                        }
                    }
                }
            }

            DestroyPack(slotPack0);
            DestroyPack(slotPack1);
            DestroyPack(slotPack2);
            DestroyPack(slotPack3);
        }

        // Prisms are merged only when all four kinds exist. If any kind is missing, none are
        // merged, and they stay as they were except for the static flag cleared above.
        if (prisms1Floors.Count > 0 && prisms2Floors.Count > 0 && prisms3Floors.Count > 0 && prisms4Floors.Count > 0)
        {
            Debug.Log("Combine " + prisms1Floors.Count + " prisms ...");

            if (boxCollidersParent == null)
            {
                boxCollidersParent = new GameObject("Box Colliders Combined");
                boxCollidersParent.transform.parent = base.transform;
                boxCollidersParent.layer = 11;
            }

            // Each entry pairs an object with one of its submesh slots, so a single prism can add
            // two slots to the same pack.
            List<GameObject> packParts = new List<GameObject>();
            List<int> packSlots = new List<int>();

            packParts.Clear();
            packSlots.Clear();

            // Material pack 0 takes slots 0 and 2 of kinds 1 and 4 and slot 2 of kinds 2 and 3.
            // All are merged into one submesh drawn with the first kind-1 prism's slot-0 material,
            // so this grouping decides which prism faces share a material.
            foreach (GameObject item in prisms1Floors)
            {
                packParts.Add(item);
                packSlots.Add(0);

                packParts.Add(item);
                packSlots.Add(2);
            }

            foreach (GameObject item in prisms2Floors)
            {
                packParts.Add(item);
                packSlots.Add(2);
            }

            foreach (GameObject item in prisms3Floors)
            {
                packParts.Add(item);
                packSlots.Add(2);
            }

            foreach (GameObject item in prisms4Floors)
            {
                packParts.Add(item);
                packSlots.Add(0);

                packParts.Add(item);
                packSlots.Add(2);
            }

            GameObject materialPack0 = this.PackGameObjects(packParts, packSlots);

            packParts.Clear();
            packSlots.Clear();

            // Material pack 1 takes slot 1 of kind 1 and slots 0 and 1 of kind 2. It is drawn with
            // the first kind-1 prism's slot-1 material.
            foreach (GameObject item in prisms1Floors)
            {
                packParts.Add(item);
                packSlots.Add(1);
            }

            foreach (GameObject item in prisms2Floors)
            {
                packParts.Add(item);
                packSlots.Add(0);

                packParts.Add(item);
                packSlots.Add(1);
            }

            GameObject materialPack1 = this.PackGameObjects(packParts, packSlots);

            packParts.Clear();
            packSlots.Clear();

            // Material pack 2 takes slots 0 and 1 of kind 3 and slot 1 of kind 4, drawn with the
            // first kind-3 prism's slot-0 material. Across the three packs, every prism gives
            // slots 0, 1 and 2 exactly once.
            foreach (GameObject item in prisms3Floors)
            {
                packParts.Add(item);
                packSlots.Add(0);

                packParts.Add(item);
                packSlots.Add(1);
            }

            foreach (GameObject item in prisms4Floors)
            {
                packParts.Add(item);
                packSlots.Add(1);
            }

            GameObject materialPack2 = this.PackGameObjects(packParts, packSlots);

            List<GameObject> objToCombine = new List<GameObject>
            {
                materialPack0,
                materialPack1,
                materialPack2
            };

            // The three material packs become three submeshes of one object, with one material
            // each.
            GameObject combined = this.PackGameObjects(objToCombine, 0, false);
            combined.name = "Prisms Combined";
            combined.transform.parent = base.transform;
            combined.GetComponent<MeshRenderer>().shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;

            combined.isStatic = true;

            this.allCombinedObjects.Add(combined);

            // Prisms keep their own colliders whatever their rotation. Only their mesh parts go,
            // and every prism of the four kinds moves under the box holder.
            foreach (GameObject item in prisms1Floors)
            {
                UnityEngine.Object.DestroyImmediate(item.GetComponent<MeshFilter>());
                UnityEngine.Object.DestroyImmediate(item.GetComponent<MeshRenderer>());

                item.transform.parent = boxCollidersParent.transform;
                item.isStatic = true;

                allColliders.Add(item.GetComponent<BoxCollider>());
            }

            foreach (GameObject item in prisms2Floors)
            {
                UnityEngine.Object.DestroyImmediate(item.GetComponent<MeshFilter>());
                UnityEngine.Object.DestroyImmediate(item.GetComponent<MeshRenderer>());

                item.transform.parent = boxCollidersParent.transform;
                item.isStatic = true;

                allColliders.Add(item.GetComponent<BoxCollider>());
            }

            foreach (GameObject item in prisms3Floors)
            {
                UnityEngine.Object.DestroyImmediate(item.GetComponent<MeshFilter>());
                UnityEngine.Object.DestroyImmediate(item.GetComponent<MeshRenderer>());

                item.transform.parent = boxCollidersParent.transform;
                item.isStatic = true;

                allColliders.Add(item.GetComponent<BoxCollider>());
            }

            foreach (GameObject item in prisms4Floors)
            {
                UnityEngine.Object.DestroyImmediate(item.GetComponent<MeshFilter>());
                UnityEngine.Object.DestroyImmediate(item.GetComponent<MeshRenderer>());

                item.transform.parent = boxCollidersParent.transform;
                item.isStatic = true;
                allColliders.Add(item.GetComponent<BoxCollider>());
            }

            DestroyPack(materialPack0);
            DestroyPack(materialPack1);
            DestroyPack(materialPack2);

        }
    }

    /// <summary>
    /// Same steps as CombineFloors, for the slippery names. It uses its own holder tagged
    /// "slippery", and every rebuilt box copies the source collider's physics material.
    /// </summary>
    private void CombineFloorsSlippery()
    {
        List<GameObject> blockFloorsSlippery = new List<GameObject>();
        List<GameObject> prisms1Floors = new List<GameObject>();
        List<GameObject> prisms2Floors = new List<GameObject>();
        List<GameObject> prisms3Floors = new List<GameObject>();
        List<GameObject> prisms4Floors = new List<GameObject>();

        Transform[] children = base.gameObject.GetComponentsInChildren<Transform>();

        foreach (Transform child in children)
        {
            bool collected = false;

            // Blocks and slopes share one group and four slots here too, each slot drawn with the
            // first slippery floor's material.
            if (child.name == "FloorBlockSlippery" || child.name == "FloorSlopeSlippery")
            {
                blockFloorsSlippery.Add(child.gameObject);
                collected = true;
            }
            else
            {
                if (child.name == "FloorSlopePrism1Slippery")
                {
                    prisms1Floors.Add(child.gameObject);
                    collected = true;
                }
                else
                {
                    if (child.name == "FloorSlopePrism2Slippery")
                    {
                        prisms2Floors.Add(child.gameObject);
                        collected = true;
                    }
                    else
                    {
                        if (child.name == "FloorSlopePrism3Slippery")
                        {
                            prisms3Floors.Add(child.gameObject);
                            collected = true;
                        }
                        else
                        {
                            if (child.name == "FloorSlopePrism4Slippery")
                            {
                                prisms4Floors.Add(child.gameObject);
                                collected = true;
                            }
                        }
                    }
                }
            }

            if (collected)
            {
                child.gameObject.isStatic = false;
            }
        }

        if (blockFloorsSlippery.Count > 0)
        {
            Debug.Log("Combine " + blockFloorsSlippery.Count + " floorsSlippery ...");

            // Tag and layer belong to the holder's game object, so they are set once and apply to
            // every collider later added to it.
            if (boxCollidersSlipperyParent == null)
            {
                boxCollidersSlipperyParent = new GameObject("Box Colliders Slippery Combined");
                boxCollidersSlipperyParent.transform.parent = base.transform;
                boxCollidersSlipperyParent.tag = "slippery";
                boxCollidersSlipperyParent.layer = 11;
            }

            // One pack per slot, as for the plain floors, so each slippery floor needs at least
            // four submeshes.
            GameObject slotPack0 = this.PackGameObjects(blockFloorsSlippery, 0);
            GameObject slotPack1 = this.PackGameObjects(blockFloorsSlippery, 1);
            GameObject slotPack2 = this.PackGameObjects(blockFloorsSlippery, 2);
            GameObject slotPack3 = this.PackGameObjects(blockFloorsSlippery, 3);
            List<GameObject> objToCombine = new List<GameObject>
            {
                slotPack0,
                slotPack1,
                slotPack2,
                slotPack3
            };
            GameObject combined = this.PackGameObjects(objToCombine, 0, false);
            combined.name = "Floors Slippery Combined";
            combined.transform.parent = base.transform;
            combined.GetComponent<MeshRenderer>().shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;

            combined.isStatic = true;

            this.allCombinedObjects.Add(combined);

            foreach (GameObject item in blockFloorsSlippery)
            {
                BoxCollider boxCollider = item.GetComponent<BoxCollider>();

                if (boxCollider != null)
                {
                    // Unrotated slippery floors become holder boxes, the same way plain floors do.
                    if (item.transform.eulerAngles == Vector3.zero)
                    {
                        BoxCollider parentBoxCollider = boxCollidersSlipperyParent.AddComponent<BoxCollider>();

                        parentBoxCollider.center = item.transform.TransformPoint(boxCollider.center);
                        parentBoxCollider.size = new Vector3(boxCollider.size.x * item.transform.localScale.x, boxCollider.size.y * item.transform.localScale.y, boxCollider.size.z * item.transform.localScale.z);
                        // Rebuilt boxes copy the physics material. In CombineFloors the new boxes
                        // get no material and so use the default.
                        parentBoxCollider.sharedMaterial = boxCollider.sharedMaterial;
                        allColliders.Add(parentBoxCollider);

                        UnityEngine.Object.DestroyImmediate(item);
                    }
                    else
                    {
                        // Same near-multiple-of-90 test and X/Z swap as for the plain floors: y =
                        // 90 turns a size of (2,1,6) into (6,1,2).
                        if (item.transform.eulerAngles.x == 0.0f && item.transform.eulerAngles.z == 0.0f && item.transform.eulerAngles.y % 90.0f < 1.0f)
                        {
                            if (Mathf.Abs(item.transform.eulerAngles.y) < 45 || (Mathf.Abs(item.transform.eulerAngles.y) > 135 && (Mathf.Abs(item.transform.eulerAngles.y) < 215)))
                            {
                                BoxCollider parentBoxCollider = boxCollidersSlipperyParent.AddComponent<BoxCollider>();

                                parentBoxCollider.center = item.transform.TransformPoint(boxCollider.center);
                                parentBoxCollider.size = new Vector3(boxCollider.size.x * item.transform.localScale.x, boxCollider.size.y * item.transform.localScale.y, boxCollider.size.z * item.transform.localScale.z);
                                parentBoxCollider.sharedMaterial = boxCollider.sharedMaterial;
                                allColliders.Add(parentBoxCollider);
                            }
                            else
                            {
                                BoxCollider parentBoxCollider = boxCollidersSlipperyParent.AddComponent<BoxCollider>();

                                parentBoxCollider.center = item.transform.TransformPoint(boxCollider.center);
                                parentBoxCollider.size = new Vector3(boxCollider.size.z * item.transform.localScale.z, boxCollider.size.y * item.transform.localScale.y, boxCollider.size.x * item.transform.localScale.x);
                                parentBoxCollider.sharedMaterial = boxCollider.sharedMaterial;
                                allColliders.Add(parentBoxCollider);
                            }

                            UnityEngine.Object.DestroyImmediate(item);
                        }
                        else
                        {
                            // Any other rotation keeps the floor's own collider under the slippery
                            // holder.
                            UnityEngine.Object.DestroyImmediate(item.GetComponent<MeshFilter>());
                            UnityEngine.Object.DestroyImmediate(item.GetComponent<MeshRenderer>());

                            item.transform.parent = boxCollidersSlipperyParent.transform;
                            item.isStatic = true;
                            allColliders.Add(item.GetComponent<BoxCollider>());
                        }
                    }
                }
            }

            DestroyPack(slotPack0);
            DestroyPack(slotPack1);
            DestroyPack(slotPack2);
            DestroyPack(slotPack3);
        }

        // Merged only when all four slippery prism kinds are present; the grouping below matches
        // the plain prisms exactly.
        if (prisms1Floors.Count > 0 && prisms2Floors.Count > 0 && prisms3Floors.Count > 0 && prisms4Floors.Count > 0)
        {
            Debug.Log("Combine " + prisms1Floors.Count + " prisms Slippery ...");

            if (boxCollidersSlipperyParent == null)
            {
                boxCollidersSlipperyParent = new GameObject("Box Colliders Slippery Combined");
                boxCollidersSlipperyParent.transform.parent = base.transform;
                boxCollidersSlipperyParent.tag = "slippery";
                boxCollidersSlipperyParent.layer = 11;
            }

            List<GameObject> packParts = new List<GameObject>();
            List<int> packSlots = new List<int>();

            packParts.Clear();
            packSlots.Clear();

            // Pack 0: slots 0 and 2 of kinds 1 and 4, and slot 2 of kinds 2 and 3, drawn with the
            // first kind-1 prism's slot-0 material.
            foreach (GameObject item in prisms1Floors)
            {
                packParts.Add(item);
                packSlots.Add(0);

                packParts.Add(item);
                packSlots.Add(2);
            }

            foreach (GameObject item in prisms2Floors)
            {
                packParts.Add(item);
                packSlots.Add(2);
            }

            foreach (GameObject item in prisms3Floors)
            {
                packParts.Add(item);
                packSlots.Add(2);
            }

            foreach (GameObject item in prisms4Floors)
            {
                packParts.Add(item);
                packSlots.Add(0);

                packParts.Add(item);
                packSlots.Add(2);
            }

            GameObject materialPack0 = this.PackGameObjects(packParts, packSlots);

            packParts.Clear();
            packSlots.Clear();

            // Pack 1: slot 1 of kind 1 and slots 0 and 1 of kind 2.
            foreach (GameObject item in prisms1Floors)
            {
                packParts.Add(item);
                packSlots.Add(1);
            }

            foreach (GameObject item in prisms2Floors)
            {
                packParts.Add(item);
                packSlots.Add(0);

                packParts.Add(item);
                packSlots.Add(1);
            }

            GameObject materialPack1 = this.PackGameObjects(packParts, packSlots);

            packParts.Clear();
            packSlots.Clear();

            // Pack 2: slots 0 and 1 of kind 3 and slot 1 of kind 4, drawn with the first kind-3
            // prism's slot-0 material.
            foreach (GameObject item in prisms3Floors)
            {
                packParts.Add(item);
                packSlots.Add(0);

                packParts.Add(item);
                packSlots.Add(1);
            }

            foreach (GameObject item in prisms4Floors)
            {
                packParts.Add(item);
                packSlots.Add(1);
            }

            GameObject materialPack2 = this.PackGameObjects(packParts, packSlots);

            List<GameObject> objToCombine = new List<GameObject>
            {
                materialPack0,
                materialPack1,
                materialPack2
            };

            GameObject combined = this.PackGameObjects(objToCombine, 0, false);
            combined.name = "Prisms Slippery Combined";
            combined.transform.parent = base.transform;
            combined.GetComponent<MeshRenderer>().shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
            combined.isStatic = true;

            this.allCombinedObjects.Add(combined);

            // Kept slippery prisms move under the slippery holder but keep their own tag and
            // layer, since a child does not take those from its parent.
            foreach (GameObject item in prisms1Floors)
            {
                UnityEngine.Object.DestroyImmediate(item.GetComponent<MeshFilter>());
                UnityEngine.Object.DestroyImmediate(item.GetComponent<MeshRenderer>());

                item.transform.parent = boxCollidersSlipperyParent.transform;
                item.isStatic = true;
                allColliders.Add(item.GetComponent<BoxCollider>());
            }

            foreach (GameObject item in prisms2Floors)
            {
                UnityEngine.Object.DestroyImmediate(item.GetComponent<MeshFilter>());
                UnityEngine.Object.DestroyImmediate(item.GetComponent<MeshRenderer>());

                item.transform.parent = boxCollidersSlipperyParent.transform;
                item.isStatic = true;

                allColliders.Add(item.GetComponent<BoxCollider>());
            }

            foreach (GameObject item in prisms3Floors)
            {
                UnityEngine.Object.DestroyImmediate(item.GetComponent<MeshFilter>());
                UnityEngine.Object.DestroyImmediate(item.GetComponent<MeshRenderer>());

                item.transform.parent = boxCollidersSlipperyParent.transform;
                item.isStatic = true;

                allColliders.Add(item.GetComponent<BoxCollider>());
            }

            foreach (GameObject item in prisms4Floors)
            {
                UnityEngine.Object.DestroyImmediate(item.GetComponent<MeshFilter>());
                UnityEngine.Object.DestroyImmediate(item.GetComponent<MeshRenderer>());

                item.transform.parent = boxCollidersSlipperyParent.transform;
                item.isStatic = true;

                allColliders.Add(item.GetComponent<BoxCollider>());
            }

            DestroyPack(materialPack0);
            DestroyPack(materialPack1);
            DestroyPack(materialPack2);
        }
    }

    /// <summary>
    /// Merges every "RampFlat" into one object with two submeshes, from slots 0 and 1. The object
    /// gets a MeshCollider, and the originals are destroyed along with any collider they carry.
    /// </summary>
    private void CombineRampsFlat()
    {
        List<GameObject> objToCombine = new List<GameObject>();

        Transform[] children = base.gameObject.GetComponentsInChildren<Transform>();

        foreach (Transform child in children)
        {
            bool collected = false;

            if (child.name == "RampFlat")
            {
                objToCombine.Add(child.gameObject);
                collected = true;
            }

            if (collected)
            {
                child.gameObject.isStatic = false;
            }
        }

        if (objToCombine.Count > 0)
        {
            Debug.Log("Combine " + objToCombine.Count + " rampsFlat ...");

            // Each ramp needs at least two submeshes. Each slot pack is drawn with the first
            // ramp's material for that slot.
            GameObject slotPack0 = this.PackGameObjects(objToCombine, 0);
            GameObject slotPack1 = this.PackGameObjects(objToCombine, 1);
            List<GameObject> slotPacks = new List<GameObject>
            {
                slotPack0,
                slotPack1
            };
            GameObject combined = this.PackGameObjects(slotPacks, 0, false);
            combined.name = "Ramps Flat Combined";
            combined.transform.parent = base.transform;
            // Layer 11 goes on the merged object itself, because its MeshCollider lives there
            // rather than on a holder.
            combined.layer = 11;
            combined.GetComponent<MeshRenderer>().shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
            combined.isStatic = true;
            this.allCombinedObjects.Add(combined);
            // The MeshCollider is added to an object that already has its MeshFilter, and it takes
            // the combined mesh as its shape.
            allColliders.Add(combined.AddComponent<MeshCollider>());

            foreach (GameObject item in objToCombine)
            {
                // The originals go entirely, and the MeshCollider above takes over their
                // collision.
                UnityEngine.Object.DestroyImmediate(item);
            }

            DestroyPack(slotPack0);
            DestroyPack(slotPack1);
        }
    }

    /// <summary>
    /// Same two-slot merge and MeshCollider as CombineRampsFlat, for objects named exactly
    /// "RampCurved".
    /// </summary>
    private void CombineRampsCurved()
    {
        List<GameObject> objToCombine = new List<GameObject>();

        Transform[] children = base.gameObject.GetComponentsInChildren<Transform>();

        foreach (Transform child in children)
        {
            bool collected = false;

            if (child.name == "RampCurved")
            {
                objToCombine.Add(child.gameObject);
                collected = true;
            }

            if (collected)
            {
                child.gameObject.isStatic = false;
            }
        }

        if (objToCombine.Count > 0)
        {
            Debug.Log("Combine " + objToCombine.Count + " rampsCurved ...");

            GameObject slotPack0 = this.PackGameObjects(objToCombine, 0);
            GameObject slotPack1 = this.PackGameObjects(objToCombine, 1);
            List<GameObject> slotPacks = new List<GameObject>
            {
                slotPack0,
                slotPack1
            };
            GameObject combined = this.PackGameObjects(slotPacks, 0, false);
            combined.name = "Ramps Curved Combined";
            combined.transform.parent = base.transform;
            allColliders.Add(combined.AddComponent<MeshCollider>());
            combined.layer = 11;
            combined.GetComponent<MeshRenderer>().shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
            combined.isStatic = true;
            this.allCombinedObjects.Add(combined);

            foreach (GameObject item in objToCombine)
            {
                UnityEngine.Object.DestroyImmediate(item);
            }

            DestroyPack(slotPack0);
            DestroyPack(slotPack1);
        }
    }

    /// <summary>
    /// Same two-slot merge and MeshCollider as CombineRampsFlat, for objects named exactly
    /// "RampCircular".
    /// </summary>
    private void CombineRampsCircular()
    {
        List<GameObject> objToCombine = new List<GameObject>();

        Transform[] children = base.gameObject.GetComponentsInChildren<Transform>();

        foreach (Transform child in children)
        {
            bool collected = false;

            if (child.name == "RampCircular")
            {
                objToCombine.Add(child.gameObject);
                collected = true;
            }

            if (collected)
            {
                child.gameObject.isStatic = false;
            }
        }

        if (objToCombine.Count > 0)
        {
            Debug.Log("Combine " + objToCombine.Count + " rampsCircular ...");

            GameObject slotPack0 = this.PackGameObjects(objToCombine, 0);
            GameObject slotPack1 = this.PackGameObjects(objToCombine, 1);
            List<GameObject> slotPacks = new List<GameObject>
            {
                slotPack0,
                slotPack1
            };
            GameObject combined = this.PackGameObjects(slotPacks, 0, false);
            combined.name = "Ramps Circular Combined";
            combined.transform.parent = base.transform;
            allColliders.Add(combined.AddComponent<MeshCollider>());
            combined.layer = 11;
            combined.GetComponent<MeshRenderer>().shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
            combined.isStatic = true;
            this.allCombinedObjects.Add(combined);

            foreach (GameObject item in objToCombine)
            {
                UnityEngine.Object.DestroyImmediate(item);
            }

            DestroyPack(slotPack0);
            DestroyPack(slotPack1);
        }
    }

    /// <summary>
    /// Matches by prefix, so any name that starts with "Pipe" is taken. A single slot-0 pack is
    /// itself the final object, so there is no intermediate pack to destroy and the mesh stays with
    /// it.
    /// </summary>
    private void CombinePipes()
    {
        List<GameObject> objToCombine = new List<GameObject>();

        Transform[] children = base.gameObject.GetComponentsInChildren<Transform>();

        foreach (Transform child in children)
        {
            bool collected = false;

            if (child.name.StartsWith("Pipe"))
            {
                objToCombine.Add(child.gameObject);
                collected = true;
            }

            if (collected)
            {
                child.gameObject.isStatic = false;
            }
        }

        if (objToCombine.Count > 0)
        {
            Debug.Log("Combine " + objToCombine.Count + " pipes ...");

            // The capsule holder uses layer 13, not the 11 of the other holders.
            if (capsuleCollidersParent == null)
            {
                capsuleCollidersParent = new GameObject("Capsule Colliders Combined");
                capsuleCollidersParent.transform.parent = base.transform;
                capsuleCollidersParent.layer = 13;
            }

            // Merged with the default mergeSubMeshes, so the result is one submesh drawn with the
            // first pipe's slot-0 material.
            GameObject combined = this.PackGameObjects(objToCombine, 0);

            combined.name = "Pipes Combined";
            combined.transform.parent = base.transform;
            combined.GetComponent<MeshRenderer>().shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
            combined.isStatic = true;
            this.allCombinedObjects.Add(combined);

            // Pipes keep whatever collider they have. Each loses its mesh parts and moves under
            // the capsule holder, keeping its world pose.
            foreach (GameObject item in objToCombine)
            {
                UnityEngine.Object.DestroyImmediate(item.GetComponent<MeshFilter>());
                UnityEngine.Object.DestroyImmediate(item.GetComponent<MeshRenderer>());

                item.transform.parent = capsuleCollidersParent.transform;
                item.isStatic = true;
                allColliders.Add(item.GetComponent<Collider>());
            }
        }
    }
    /// <summary>
    /// Merges every object named exactly "bump", in lowercase. Each bump is replaced by a sphere on
    /// the sphere holder.
    /// </summary>
    private void CombineBumps()
    {
        List<GameObject> objToCombine = new List<GameObject>();

        Transform[] children = base.gameObject.GetComponentsInChildren<Transform>();

        foreach (Transform child in children)
        {
            bool collected = false;

            if (child.name == "bump")
            {
                objToCombine.Add(child.gameObject);
                collected = true;
            }

            if (collected)
            {
                child.gameObject.isStatic = false;
            }
        }

        if (objToCombine.Count > 0)
        {
            Debug.Log("Combine " + objToCombine.Count + " bumps ...");

            if (sphereCollidersParent == null)
            {
                sphereCollidersParent = new GameObject("Sphere Colliders Combined");
                sphereCollidersParent.transform.parent = base.transform;
                sphereCollidersParent.layer = 11;
            }

            // A single slot-0 pack is the final object, drawn with the first bump's slot-0
            // material.
            GameObject combined = this.PackGameObjects(objToCombine, 0);
            combined.name = "Bumps Combined";
            combined.transform.parent = base.transform;
            combined.GetComponent<MeshRenderer>().shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
            combined.isStatic = true;
            this.allCombinedObjects.Add(combined);

            foreach (GameObject item in objToCombine)
            {
                // Every bump needs a SphereCollider. The radius is scaled by local X only.
                // Example: radius 0.5 and local scale (2,2,2) give 1.
                SphereCollider sphereCollider = item.GetComponent<SphereCollider>();

                SphereCollider parentSphereCollider = sphereCollidersParent.AddComponent<SphereCollider>();

                // World-space centre, which is also the holder's local space, since the holder was
                // made at the world origin.
                parentSphereCollider.center = item.transform.TransformPoint(sphereCollider.center);
                parentSphereCollider.radius = sphereCollider.radius * item.transform.localScale.x;

                // The bump is destroyed only after its centre and radius have been read.
                UnityEngine.Object.DestroyImmediate(item);

                allColliders.Add(parentSphereCollider);
            }
        }
    }

    /// <summary>
    /// Render-only merge. Objects named "Platform Hinge Base" become one slot-0 object and are
    /// destroyed along with any collider they had, and nothing is added to allColliders. The moving
    /// "Platform Hinge" itself is gathered separately in Optimize.
    /// </summary>
    private void CombinePlatformHinge()
    {
        List<GameObject> objToCombine = new List<GameObject>();

        Transform[] children = base.gameObject.GetComponentsInChildren<Transform>();

        foreach (Transform child in children)
        {
            bool collected = false;

            if (child.name == "Platform Hinge Base")
            {
                objToCombine.Add(child.gameObject);
                collected = true;
            }

            if (collected)
            {
                child.gameObject.isStatic = false;
            }
        }

        if (objToCombine.Count > 0)
        {
            Debug.Log("Combine " + objToCombine.Count + " Platform Hinge Bases ...");

            GameObject combined = this.PackGameObjects(objToCombine, 0);
            combined.name = "Platform Hinge Base Combined";
            combined.transform.parent = base.transform;
            combined.GetComponent<MeshRenderer>().shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
            combined.isStatic = true;
            this.allCombinedObjects.Add(combined);

            foreach (GameObject item in objToCombine)
            {
                UnityEngine.Object.DestroyImmediate(item);
            }
        }
    }

    /// <summary>
    /// Render-only merge of "TrampolineOutside" objects into one slot-0 object. The originals are
    /// destroyed and no colliders are gathered.
    /// </summary>
    private void CombineTrampoline()
    {
        List<GameObject> objToCombine = new List<GameObject>();

        Transform[] children = base.gameObject.GetComponentsInChildren<Transform>();

        foreach (Transform child in children)
        {
            bool collected = false;

            if (child.name == "TrampolineOutside")
            {
                objToCombine.Add(child.gameObject);
                collected = true;
            }

            if (collected)
            {
                child.gameObject.isStatic = false;
            }
        }

        if (objToCombine.Count > 0)
        {
            Debug.Log("Combine " + objToCombine.Count + " TrampolineOutside ...");

            GameObject combined = this.PackGameObjects(objToCombine, 0);
            combined.name = "TrampolineOutside Combined";
            combined.transform.parent = base.transform;
            combined.GetComponent<MeshRenderer>().shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
            combined.isStatic = true;
            this.allCombinedObjects.Add(combined);

            foreach (GameObject item in objToCombine)
            {
                UnityEngine.Object.DestroyImmediate(item);
            }
        }
    }

    /// <summary>
    /// Prefix match on "Platform Balance Nut". Two slots are merged as two submeshes, the originals
    /// are destroyed, and no colliders are gathered. The exact name "Platform Balance" is not
    /// matched here, so those platforms stay for allModifiedObjects.
    /// </summary>
    private void CombinePlatformBalanceNuts()
    {
        List<GameObject> objToCombine = new List<GameObject>();

        Transform[] children = base.gameObject.GetComponentsInChildren<Transform>();

        foreach (Transform child in children)
        {
            bool collected = false;

            if (child.name.StartsWith("Platform Balance Nut"))
            {
                objToCombine.Add(child.gameObject);
                collected = true;
            }

            if (collected)
            {
                child.gameObject.isStatic = false;
            }
        }

        if (objToCombine.Count > 0)
        {
            Debug.Log("Combine " + objToCombine.Count + " Balance Nuts ...");

            GameObject slotPack0 = this.PackGameObjects(objToCombine, 0);
            GameObject slotPack1 = this.PackGameObjects(objToCombine, 1);
            List<GameObject> slotPacks = new List<GameObject>
            {
                slotPack0,
                slotPack1
            };
            GameObject combined = this.PackGameObjects(slotPacks, 0, false);
            combined.name = "Balance Nuts Combined";
            combined.transform.parent = base.transform;
            combined.layer = 11;
            combined.GetComponent<MeshRenderer>().shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
            combined.isStatic = true;
            this.allCombinedObjects.Add(combined);

            foreach (GameObject item in objToCombine)
            {
                UnityEngine.Object.DestroyImmediate(item);
            }

            DestroyPack(slotPack0);
            DestroyPack(slotPack1);
        }
    }

    /// <summary>
    /// Prefix match on "Roller Nut", so objects named "Roller" are not taken. One slot-0 pack
    /// becomes the final object. Each nut's SphereCollider is rebuilt on the sphere holder with its
    /// radius scaled by local Y, where bumps use X. Example: radius 0.5 with local scale (1,3,1)
    /// gives 1.5.
    /// </summary>
    private void CombineRollerNuts()
    {
        List<GameObject> objToCombine = new List<GameObject>();

        Transform[] children = base.gameObject.GetComponentsInChildren<Transform>();

        foreach (Transform child in children)
        {
            bool collected = false;

            if (child.name.StartsWith("Roller Nut"))
            {
                objToCombine.Add(child.gameObject);
                collected = true;
            }

            if (collected)
            {
                child.gameObject.isStatic = false;
            }
        }

        if (objToCombine.Count > 0)
        {
            Debug.Log("Combine " + objToCombine.Count + " Roller Nuts ...");

            if (sphereCollidersParent == null)
            {
                sphereCollidersParent = new GameObject("Sphere Colliders Combined");
                sphereCollidersParent.transform.parent = base.transform;
                sphereCollidersParent.layer = 11;
            }

            GameObject combined = this.PackGameObjects(objToCombine, 0);
            combined.name = "Roller Nuts Combined";
            combined.transform.parent = base.transform;
            combined.layer = 11;
            combined.GetComponent<MeshRenderer>().shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
            combined.isStatic = true;
            this.allCombinedObjects.Add(combined);

            foreach (GameObject item in objToCombine)
            {
                // Every roller nut needs a SphereCollider, and it is read before the nut is
                // destroyed.
                SphereCollider sphereCollider = item.GetComponent<SphereCollider>();

                SphereCollider parentSphereCollider = sphereCollidersParent.AddComponent<SphereCollider>();

                parentSphereCollider.center = item.transform.TransformPoint(sphereCollider.center);
                parentSphereCollider.radius = sphereCollider.radius * item.transform.localScale.y;

                UnityEngine.Object.DestroyImmediate(item);

                allColliders.Add(parentSphereCollider);
            }
        }
    }

    /// <summary>
    /// Called through Invoke from Optimize. It logs the current count next to the one cached before
    /// the merge, for example 850 before and 120 after.
    /// </summary>
    private void PrintObjectCount()
    {
        int objectCount = this.GetObjectCount();
        Debug.Log(string.Concat(new object[]
        {
            "GameObjects in level '",
            base.name,
            "' = ",
            objectCount,
            " (before optimization = ",
            this.cacheObjectCount,
            ")"
        }));
    }

    /// <summary>
    /// Called at the start of Optimize, before any piece is destroyed.
    /// </summary>
    private void CacheObjectCount()
    {
        this.cacheObjectCount = this.GetObjectCount();
    }

    /// <summary>
    /// Counts the level root and all active descendants, one Transform per game object.
    /// GetComponentsInChildren skips inactive objects by default.
    /// </summary>
    private int GetObjectCount()
    {
        return base.gameObject.GetComponentsInChildren<Transform>().Length;
    }

    /// <summary>
    /// Destroys an intermediate pack made by PackGameObjects together with its mesh, which does
    /// not go with the object.
    /// </summary>
    void DestroyPack(GameObject pack)
    {
        UnityEngine.Object.DestroyImmediate(pack.GetComponent<MeshFilter>().sharedMesh);
        UnityEngine.Object.DestroyImmediate(pack);
    }

    /// <summary>
    /// Entry i takes submesh subMeshIndexes[i] of gameObjects[i], so one object may appear more
    /// than once with different slots. With merging, all entries form one submesh drawn with the
    /// first entry's material for its slot. Without merging, each entry becomes a submesh with that
    /// object's first material. gameObjects must not be empty when merging, and subMeshIndexes
    /// needs an entry for every object.
    /// </summary>
    public GameObject PackGameObjects(List<GameObject> gameObjects, List<int> subMeshIndexes, bool mergeSubMeshes = true)
    {
        GameObject pack = new GameObject("Packed Multiple");
        CombineInstance[] combineInstances = new CombineInstance[gameObjects.Count];
        MeshFilter meshFilter = pack.AddComponent<MeshFilter>();
        MeshRenderer meshRenderer = pack.AddComponent<MeshRenderer>();

        Material[] materials = new Material[gameObjects.Count];

        for (int i = 0; i < gameObjects.Count; i++)
        {
            MeshFilter component = gameObjects[i].GetComponent<MeshFilter>();

            // The shared mesh is only read, so no copy is made; a piece without one gets an empty
            // mesh, as MeshFilter.mesh gives it.
            combineInstances[i].mesh = component.sharedMesh != null ? component.sharedMesh : component.mesh;
            combineInstances[i].subMeshIndex = subMeshIndexes[i];
            // The world matrix is used, so the combined vertices end up in world space, and the
            // pack, sitting at the origin, draws them in place.
            combineInstances[i].transform = component.transform.localToWorldMatrix;

            // Only the first material of each renderer is kept. That is all the second packing
            // stage needs, since every pack has exactly one.
            materials[i] = gameObjects[i].GetComponent<MeshRenderer>().sharedMaterial;
        }

        // Reading meshFilter.mesh on the new filter gives it a fresh mesh to combine into. The
        // source meshes are read, not referenced, so the temporary pack objects can be destroyed
        // afterwards, each with its mesh, which does not go with the object.
        meshFilter.mesh.CombineMeshes(combineInstances, mergeSubMeshes);

        if (mergeSubMeshes)
        {
            meshRenderer.sharedMaterial = gameObjects[0].GetComponent<MeshRenderer>().sharedMaterials[subMeshIndexes[0]];
        }
        else
        {
            meshRenderer.sharedMaterials = materials;
        }

        return pack;
    }

    /// <summary>
    /// Same as the list overload, with one slot for every object. The pack is named after the slot,
    /// e.g. "Packed 2". It is used for the first stage, merging one slot of many pieces, and for
    /// the second, where mergeSubMeshes false turns each pack into a submesh.
    /// </summary>
    public GameObject PackGameObjects(List<GameObject> gameObjects, int subMeshIndex = 0, bool mergeSubMeshes = true)
    {
        GameObject pack = new GameObject("Packed " + subMeshIndex);
        CombineInstance[] combineInstances = new CombineInstance[gameObjects.Count];
        MeshFilter meshFilter = pack.AddComponent<MeshFilter>();
        MeshRenderer meshRenderer = pack.AddComponent<MeshRenderer>();

        Material[] materials = new Material[gameObjects.Count];

        for (int i = 0; i < gameObjects.Count; i++)
        {
            MeshFilter component = gameObjects[i].GetComponent<MeshFilter>();

            // MeshFilter.mesh is read only for a piece without a mesh, which it gives an empty one.
            if (component.sharedMesh == null && component.mesh == null)
            {
                GameObject gameObjectTemp = Instantiate(gameObjects[i]);

                gameObjectTemp.transform.parent = null;
            }

            // The shared mesh is only read by CombineMeshes, so no copy is made that would
            // outlive the piece.
            combineInstances[i].mesh = component.sharedMesh;
            combineInstances[i].subMeshIndex = subMeshIndex;
            combineInstances[i].transform = component.transform.localToWorldMatrix;

            materials[i] = gameObjects[i].GetComponent<MeshRenderer>().sharedMaterial;
        }

        // Same combine step as the list overload. When the pack is the final object, as for pipes
        // and bumps, this mesh stays as its render mesh.
        meshFilter.mesh.CombineMeshes(combineInstances, mergeSubMeshes);

        if (mergeSubMeshes)
        {
            meshRenderer.sharedMaterial = gameObjects[0].GetComponent<MeshRenderer>().sharedMaterials[subMeshIndex];
        }
        else
        {
            meshRenderer.sharedMaterials = materials;
        }

        return pack;
    }

    /// <summary>
    /// Numbers each checkpoint from 1. They are sorted by how deeply their remote control is nested
    /// through placementParent, and then, within each depth, by distance from a reference point
    /// that starts at the level start. Checkpoints without a remote are left out and keep their
    /// current number.
    /// </summary>
    public void OrderCheckpoints()
    {
        // Only checkpoints on active objects are returned. GetComponentsInChildren gives an empty
        // array, not null, when none are found.
        ControllerCheckpointInstant[] checkPoints = gameObject.GetComponentsInChildren<ControllerCheckpointInstant>();

        if (checkPoints == null || checkPoints.Length == 0)
        {
            Debug.Log("No checkpoints found!");

            return;
        }

        Debug.Log("Found " + checkPoints.Length + " checkpoints");

        List<ControllerCheckpointInstant> checkPointsList = new List<ControllerCheckpointInstant>();
        List<int> checkPointDepthList = new List<int>();

        ControllerLevelStart levelStart = gameObject.GetComponentInChildren<ControllerLevelStart>();

        // With no ControllerLevelStart, the first reference point is the world origin.
        Vector3 startPos = Vector3.zero;

        if (levelStart != null)
        {
            startPos = levelStart.transform.position;
        }

        foreach (ControllerCheckpointInstant checkPoint in checkPoints)
        {
            RemoteControl remote = checkPoint.remoteControl;

            if (remote == null)
            {
                Debug.Log("Did not find remote for " + checkPoint);

                continue;
            }

            // Depth is the number of placementParent links above the checkpoint's remote, so a
            // remote with no parent has depth 0. Example: remote, then A, then B gives depth 2.
            int depth = 0;

            RemoteControl parent = remote.placementParent;

            while (parent != null)
            {
                depth++;

                parent = parent.placementParent;
            }

            // The two lists are kept in step by index. Every swap below moves a checkpoint and its
            // depth together.
            checkPointsList.Add(checkPoint);
            checkPointDepthList.Add(depth);
        }

        // Bubble sort on depth. Only strictly smaller depths swap, so checkpoints of equal depth
        // keep the order they were found in. As many passes as there are entries are enough to
        // finish.
        for (int i = 0; i < checkPointsList.Count; i++)
        {
            for (int j = 1; j < checkPointsList.Count; j++)
            {
                if (checkPointDepthList[j] < checkPointDepthList[j - 1])
                {
                    int temp = checkPointDepthList[j - 1];

                    checkPointDepthList[j - 1] = checkPointDepthList[j];
                    checkPointDepthList[j] = temp;

                    ControllerCheckpointInstant tempChk = checkPointsList[j - 1];

                    checkPointsList[j - 1] = checkPointsList[j];
                    checkPointsList[j] = tempChk;
                }
            }
        }

        // Walks the sorted list run by run, a run being consecutive checkpoints of equal depth.
        for (int i = 0; i < checkPointsList.Count - 1; i++)
        {
            int lastIndex = i + 1;

            // Moves past every following checkpoint of the same depth. Example: with depths [0, 1,
            // 1, 1, 2] and i = 1, lastIndex starts at 2 and stops at 4, where the depth changes.
            while (lastIndex < checkPointsList.Count && checkPointDepthList[lastIndex] == checkPointDepthList[i])
            {
                lastIndex++;
            }

            // Steps back onto the last index of the run. In the example, lastIndex becomes 3, so
            // the run covers indices 1..3.
            lastIndex--;

            // A run of one needs no sorting and leaves the reference point unchanged.
            if (lastIndex != i)
            {
                // Repeated bubble passes over indices i..lastIndex only, so checkpoints of other
                // depths never move. One pass per element is enough to fully order the run.
                for (int j = i; j <= lastIndex; j++)
                {
                    for (int k = i + 1; k <= lastIndex; k++)
                    {
                        // Distance to the current reference point decides the order inside the
                        // run. Ties fall back to x, then y, then z, lowest first, so equal
                        // distances still give a fixed order. Example: with the reference at
                        // (0,0,0), (0,0,3) and (3,0,0) are both 3 away, and (0,0,3) goes first
                        // because its x is lower.
                        float prevDistance = Vector3.Distance(checkPointsList[k - 1].transform.position, startPos);

                        float currentDistance = Vector3.Distance(checkPointsList[k].transform.position, startPos);

                        if (currentDistance < prevDistance)
                        {
                            int temp = checkPointDepthList[k - 1];

                            checkPointDepthList[k - 1] = checkPointDepthList[k];
                            checkPointDepthList[k] = temp;

                            ControllerCheckpointInstant tempChk = checkPointsList[k - 1];

                            checkPointsList[k - 1] = checkPointsList[k];
                            checkPointsList[k] = tempChk;
                        }
                        else if (currentDistance == prevDistance)
                        {
                            Vector3 pos1 = checkPointsList[k - 1].transform.position;
                            Vector3 pos2 = checkPointsList[k].transform.position;

                            if (pos2.x < pos1.x)
                            {
                                int temp = checkPointDepthList[k - 1];

                                checkPointDepthList[k - 1] = checkPointDepthList[k];
                                checkPointDepthList[k] = temp;

                                ControllerCheckpointInstant tempChk = checkPointsList[k - 1];

                                checkPointsList[k - 1] = checkPointsList[k];
                                checkPointsList[k] = tempChk;
                            }
                            else if (pos2.x == pos1.x)
                            {
                                if (pos2.y < pos1.y)
                                {
                                    int temp = checkPointDepthList[k - 1];

                                    checkPointDepthList[k - 1] = checkPointDepthList[k];
                                    checkPointDepthList[k] = temp;

                                    ControllerCheckpointInstant tempChk = checkPointsList[k - 1];

                                    checkPointsList[k - 1] = checkPointsList[k];
                                    checkPointsList[k] = tempChk;
                                }
                                else if (pos2.y == pos1.y)
                                {
                                    if (pos2.z < pos1.z)
                                    {
                                        int temp = checkPointDepthList[k - 1];

                                        checkPointDepthList[k - 1] = checkPointDepthList[k];
                                        checkPointDepthList[k] = temp;

                                        ControllerCheckpointInstant tempChk = checkPointsList[k - 1];

                                        checkPointsList[k - 1] = checkPointsList[k];
                                        checkPointsList[k] = tempChk;
                                    }
                                }
                            }
                        }
                    }
                }

                // The last, farthest checkpoint of this run becomes the reference for the next
                // run, so each deeper group is ordered outward from where the previous group
                // ended. Setting i to lastIndex, together with the loop's own increment, moves i
                // to the first index of the next run.
                startPos = checkPointsList[lastIndex].transform.position;
                i = lastIndex;
            }
        }

        // Numbers follow the final list order, from 1 up to the number of checkpoints that had a
        // remote.
        for (int i = 0; i < checkPointsList.Count; i++)
        {
            checkPointsList[i].checkPointNumber = i + 1;

            Debug.Log("setting " + checkPointsList[i] + " to " + (i + 1));
        }
    }
}
