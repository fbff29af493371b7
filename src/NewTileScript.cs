/*
 * Controls one pooled road tile on a shared TilesInfo grid. It derives its grid cell from its
 * position, locks that cell while the player is close, and asks the grid to fill neighbouring
 * cells as the player approaches. It returns itself to the pool once the player is far away. The
 * pieces requested depend on the tile's tag and yaw, with a random roll beyond straight pieces,
 * and the tile may be swapped for a Turn when a neighbour cannot connect. OnEnable resets state,
 * the first Update re-reads position, yaw and parent links, and OnDisable clears the cell if it
 * still holds this tile's kind.
 */
using UnityEngine;
using System;
using MarchingBytes;

public class NewTileScript : MonoBehaviour
{
    private Vector3 pos;
    private TilesInfo list;
    private float id;
    private float sabjrt;
    /// <summary>
    /// x and y are the grid cell and rt is the yaw in whole degrees. tile holds the last random
    /// roll, and stage becomes 1 after neighbours are requested and 2 while the player is between
    /// the spawn and despawn radii.
    /// </summary>
    public int x, y, stage, rt, i, tile;
    /// <summary>
    /// Player distance below which neighbours are requested. The despawn radius is this plus 130,
    /// which gives 283.
    /// </summary>
    private float SpawnDistance = 153;
    private float DespawnDistance;
    public bool TilesSpawned;
    private bool SecondStart;
    /// <summary>
    /// locked mirrors the grid lock taken while the player is within 100 units. The four direction
    /// flags record, once per activation, whether each neighbouring cell is this tile's parent.
    /// </summary>
    public bool locked, xp1, xm1, yp1, ym1;
    public float distance;
    private bool kek;
    private GameObject player;

    /// <summary>
    /// Requests pieces for the four neighbouring cells according to this tile's tag and rt, always
    /// passing this cell as the source beside the target cell. The parent and child links later
    /// tested through IsMyParent and IsMyChild are also keyed by cell pairs.
    /// </summary>
    private void SpawnTiles()
    {
        // An empty tile asks for empty tiles on all four sides, each at rotation 0.
        if (tag == "Empty")
        {
            list.SpawnTile("Empty", x, y, x + 1, y, 0);
            list.SpawnTile("Empty", x, y, x - 1, y, 0);
            list.SpawnTile("Empty", x, y, x, y + 1, 0);
            list.SpawnTile("Empty", x, y, x, y - 1, 0);
        }
        else if (tag == "Forward")
        {
            // For rt 0 or 180, the cells at y+1 and y-1 get empty tiles and the cells at x+1 and
            // x-1 get road pieces. The else branch does the same with the two axes swapped.
            if (rt == 0 || rt == 180)
            {
                list.SpawnTile("Empty", x, y, x, y + 1, 0);
                list.SpawnTile("Empty", x, y, x, y - 1, 0);
                // A random piece is placed only where the neighbour is not already a Turn or
                // Tripleroad and its cell is not locked.
                if (list.GetName(x + 1, y) != "Turn" && list.GetName(x + 1, y) != "Tripleroad" && !list.IsLocked(x + 1, y))
                {
                    // With int arguments Random.Range excludes the upper bound, so tile runs from
                    // 4 to 12. A roll of 4 gives a straight, 5 or 6 and 7 or 8 give the two turn
                    // rotations, 9, 10 and 11 each give a Tripleroad, and 12 gives a Crossroad,
                    // with each value at one chance in nine.
                    tile = UnityEngine.Random.Range(4, 13);
                    if (tile <= 4)
                    {
                        list.SpawnTile("Forward", x, y, x + 1, y, 0);
                    }
                    else if (tile <= 6)
                    {
                        list.SpawnTile("Turn", x, y, x + 1, y, 180);
                    }
                    else if (tile <= 8)
                    {
                        list.SpawnTile("Turn", x, y, x + 1, y, 270);
                    }
                    else if (tile == 9)
                    {
                        list.SpawnTile("Tripleroad", x, y, x + 1, y, 180);
                    }
                    else if (tile == 10)
                    {
                        list.SpawnTile("Tripleroad", x, y, x + 1, y, 0);
                    }
                    else if (tile == 11)
                    {
                        list.SpawnTile("Tripleroad", x, y, x + 1, y, 90);
                    }
                    else if (tile >= 12)
                    {
                        list.SpawnTile("Crossroad", x, y, x + 1, y, rt);
                    }
                }
                else
                {
                    // Otherwise this tile itself may be replaced. A neighbouring Turn at 0 or 90
                    // makes it a Turn at 180, and a Tripleroad at 270 makes it a Turn at 270. Any
                    // other neighbour that is neither parent nor child of this cell also gives a
                    // Turn at 270, while a linked neighbour that matches none of these leaves the
                    // tile unchanged.
                    if (list.GetName(x + 1, y) == "Turn" && (list.GetRotation(x + 1, y) == 0 || list.GetRotation(x + 1, y) == 90))
                    {
                        list.SpawnTileInstead("Turn", x, y, 180);
                    }
                    else if (list.GetName(x + 1, y) == "Tripleroad" && list.GetRotation(x + 1, y) == 270)
                    {
                        list.SpawnTileInstead("Turn", x, y, 270);
                    }
                    else if(!list.IsMyParent(x,y,x + 1,y) && !list.IsMyChild(x, y, x + 1, y))
                    {
                        list.SpawnTileInstead("Turn", x, y, 270);
                    }
                }
                // Same scheme for the x-1 side, but the random turns use rotations 0 and 90 and
                // the Tripleroad options are 180, 0 and 270.
                if (list.GetName(x - 1, y) != "Turn" && list.GetName(x - 1, y) != "Tripleroad" && !list.IsLocked(x - 1, y))
                {
                    tile = UnityEngine.Random.Range(4, 13);
                    if (tile <= 4)
                    {
                        list.SpawnTile("Forward", x, y, x - 1, y, 0);
                    }
                    else if (tile <= 6)
                    {
                        list.SpawnTile("Turn", x, y, x - 1, y, 0);
                    }
                    else if (tile <= 8)
                    {
                        list.SpawnTile("Turn", x, y, x - 1, y, 90);
                    }
                    else if (tile == 9)
                    {
                        list.SpawnTile("Tripleroad", x, y, x - 1, y, 180);
                    }
                    else if (tile == 10)
                    {
                        list.SpawnTile("Tripleroad", x, y, x - 1, y, 0);
                    }
                    else if (tile == 11)
                    {
                        list.SpawnTile("Tripleroad", x, y, x - 1, y, 270);
                    }
                    else if (tile >= 12)
                    {
                        list.SpawnTile("Crossroad", x, y, x - 1, y, rt);
                    }
                }
                else
                {
                    // On this side a Turn at 270 or 180 leads to a Turn at 0, and a Tripleroad at
                    // 90 or an unlinked neighbour leads to a Turn at 90.
                    if (list.GetName(x - 1, y) == "Turn" && (list.GetRotation(x - 1, y) == 270 || list.GetRotation(x - 1, y) == 180))
                    {
                        list.SpawnTileInstead("Turn", x, y, 0);
                    }
                    else if (list.GetName(x - 1, y) == "Tripleroad" && list.GetRotation(x - 1, y) == 90)
                    {
                        list.SpawnTileInstead("Turn", x, y, 90);
                    }
                    else if(!list.IsMyParent(x, y, x - 1, y) && !list.IsMyChild(x, y, x - 1, y))
                    {
                        list.SpawnTileInstead("Turn", x, y, 90);
                    }
                }
            }
            else
            {
                // Here the road continues at y+1 and y-1, with straight pieces rotated 90 and
                // crossroads keeping this tile's rt.
                list.SpawnTile("Empty", x, y, x + 1, y, 0);
                list.SpawnTile("Empty", x, y, x - 1, y, 0);
                if (list.GetName(x, y + 1) != "Turn" && list.GetName(x, y + 1) != "Tripleroad" && !list.IsLocked(x, y + 1))
                {
                    tile = UnityEngine.Random.Range(4, 13);
                    if (tile <= 4)
                    {
                        list.SpawnTile("Forward", x, y, x, y + 1, 90);
                    }
                    else if (tile <= 6)
                    {
                        list.SpawnTile("Turn", x, y, x, y + 1, 0);
                    }
                    else if (tile <= 8)
                    {
                        list.SpawnTile("Turn", x, y, x, y + 1, 270);
                    }
                    else if (tile == 9)
                    {
                        list.SpawnTile("Tripleroad", x, y, x, y + 1, 270);
                    }
                    else if (tile == 10)
                    {
                        list.SpawnTile("Tripleroad", x, y, x, y + 1, 90);
                    }
                    else if (tile == 11)
                    {
                        list.SpawnTile("Tripleroad", x, y, x, y + 1, 180);
                    }
                    else if (tile >= 12)
                    {
                        list.SpawnTile("Crossroad", x, y, x, y + 1, rt);
                    }
                }
                else
                {
                    // Replacement rule for y+1: a Turn at 180 or 90 gives a Turn at 0, while a
                    // Tripleroad at 0 or an unlinked neighbour gives a Turn at 270.
                    if (list.GetName(x, y + 1) == "Turn" && (list.GetRotation(x, y + 1) == 180 || list.GetRotation(x, y + 1) == 90))
                    {
                        list.SpawnTileInstead("Turn", x, y, 0);
                    }
                    else if (list.GetName(x , y + 1) == "Tripleroad" && list.GetRotation(x , y + 1) == 0)
                    {
                        list.SpawnTileInstead("Turn", x, y, 270);
                    }
                    else if (!list.IsMyParent(x, y, x, y + 1) && !list.IsMyChild(x, y, x, y + 1))
                    {
                        list.SpawnTileInstead("Turn", x, y, 270);
                    }
                }
                if (list.GetName(x, y - 1) != "Turn" && list.GetName(x, y - 1) != "Tripleroad" && !list.IsLocked(x, y - 1))
                {
                    tile = UnityEngine.Random.Range(4, 13);
                    if (tile <= 4)
                    {
                        list.SpawnTile("Forward", x, y, x, y - 1, 90);
                    }
                    else if (tile <= 6)
                    {
                        list.SpawnTile("Turn", x, y, x, y - 1, 180);
                    }
                    else if (tile <= 8)
                    {
                        list.SpawnTile("Turn", x, y, x, y - 1, 90);
                    }
                    else if (tile == 9)
                    {
                        list.SpawnTile("Tripleroad", x, y, x, y - 1, 270);
                    }
                    else if (tile == 10)
                    {
                        list.SpawnTile("Tripleroad", x, y, x, y - 1, 90);
                    }
                    else if (tile == 11)
                    {
                        list.SpawnTile("Tripleroad", x, y, x, y - 1, 0);
                    }
                    else if (tile >= 12)
                    {
                        list.SpawnTile("Crossroad", x, y, x, y - 1, rt);
                    }
                }
                else
                {
                    // Replacement rule for y-1: a Turn at 0 or 270 gives a Turn at 180, while a
                    // Tripleroad at 180 or an unlinked neighbour gives a Turn at 90.
                    if (list.GetName(x, y - 1) == "Turn" && (list.GetRotation(x, y - 1) == 0 || list.GetRotation(x, y - 1) == 270))
                    {
                        list.SpawnTileInstead("Turn", x, y, 180);
                    }
                    else if (list.GetName(x, y - 1) == "Tripleroad" && list.GetRotation(x, y - 1) == 180)
                    {
                        list.SpawnTileInstead("Turn", x, y, 90);
                    }
                    else if (!list.IsMyParent(x, y, x, y - 1) && !list.IsMyChild(x, y, x, y - 1))
                    {
                        list.SpawnTileInstead("Turn", x, y, 90);
                    }
                }
            }
        }
        else if (tag == "Turn")
        {
            // A turn extends straights into two cells chosen by rt: y-1 and x+1 for 0, y+1 and x+1
            // for 90, y+1 and x-1 for 180, and y-1 and x-1 for 270. It skips any cell linked to it
            // as parent or child.
            if (rt == 0)
            {
                if (!list.IsMyParent(x, y, x, y - 1) && !list.IsMyChild(x, y, x, y - 1))
                {
                    // If the target cell is locked and this tile holds no lock, the tile is
                    // replaced by a Turn facing another way instead of spawning. A tile that holds
                    // its own lock spawns regardless of the target's lock.
                    if(!list.IsLocked(x, y-1) || locked)
                    list.SpawnTile("Forward", x, y, x, y - 1, 90);
                    else
                        list.SpawnTileInstead("Turn", x, y, 90);
                }
                if (!list.IsMyParent(x, y, x + 1, y) && !list.IsMyChild(x, y, x + 1, y))
                {
                    if (!list.IsLocked(x + 1, y) || locked)
                        list.SpawnTile("Forward", x, y, x + 1, y, 0);
                    else
                        list.SpawnTileInstead("Turn", x, y, 270);
                }
            }
            else if (rt == 90)
            {
                if (!list.IsMyParent(x, y, x, y + 1) && !list.IsMyChild(x, y, x, y + 1))
                {
                    if (!list.IsLocked(x, y + 1) || locked)
                        list.SpawnTile("Forward", x, y, x, y + 1, 90);
                    else
                        list.SpawnTileInstead("Turn", x, y, 0);
                }
                if (!list.IsMyParent(x, y, x + 1, y) && !list.IsMyChild(x, y, x + 1, y))
                {
                    if (!list.IsLocked(x + 1, y) || locked)
                        list.SpawnTile("Forward", x, y, x + 1, y, 0);
                    else
                        list.SpawnTileInstead("Turn", x, y, 180);
                }
            }
            else if (rt == 180)
            {
                if (!list.IsMyParent(x, y, x, y + 1) && !list.IsMyChild(x, y, x, y + 1))
                {
                    if (!list.IsLocked(x, y + 1) || locked)
                        list.SpawnTile("Forward", x, y, x, y + 1, 90);
                    else
                        list.SpawnTileInstead("Turn", x, y, 270);
                }
                if (!list.IsMyParent(x, y, x - 1, y) && !list.IsMyChild(x, y, x - 1, y))
                {
                    if (!list.IsLocked(x - 1, y) || locked)
                        list.SpawnTile("Forward", x, y, x - 1, y, 0);
                    else
                        list.SpawnTileInstead("Turn", x, y, 90);
                }
            }
            else if (rt == 270)
            {
                if (!list.IsMyParent(x, y, x, y - 1) && !list.IsMyChild(x, y, x, y - 1))
                {
                    if(!list.IsLocked(x, y-1) || locked)
                        list.SpawnTile("Forward", x, y, x, y - 1, 90);
                    else
                        list.SpawnTileInstead("Turn", x, y, 180);
                }
                if (!list.IsMyParent(x, y, x - 1, y) && !list.IsMyChild(x, y, x - 1, y))
                {
                    if (!list.IsLocked(x - 1, y) || locked)
                        list.SpawnTile("Forward", x, y, x - 1, y, 0);
                    else
                        list.SpawnTileInstead("Turn", x, y, 0);
                }
            }
        }
        else if (tag == "Crossroad")
        {
            // A crossroad requests straights on every side except its parent's, and only the x-1
            // side also checks the lock.
            if (!list.IsMyParent(x, y, x - 1, y))
                if (!list.IsLocked(x - 1, y))
                    list.SpawnTile("Forward", x, y, x - 1, y, 0);
            if (!list.IsMyParent(x, y, x + 1, y))
                list.SpawnTile("Forward", x, y, x + 1, y, 0);
            if (!list.IsMyParent(x, y, x, y - 1))
                list.SpawnTile("Forward", x, y, x, y - 1, 90);
            if (!list.IsMyParent(x, y, x, y + 1))
                list.SpawnTile("Forward", x, y, x, y + 1, 90);
        }
        else if (tag == "Tripleroad")
        {
            // A Tripleroad leaves out one side chosen by rt (x+1 for 90, x-1 for 270, y-1 for 0
            // and y+1 for 180) and also skips its parent's side.
            if (rt != 90)
                if (!list.IsMyParent(x, y, x + 1, y))
                    list.SpawnTile("Forward", x, y, x + 1, y, 0);
            if (rt != 270)
                if (!list.IsMyParent(x, y, x - 1, y))
                    list.SpawnTile("Forward", x, y, x - 1, y, 0);
            if (rt != 0)
                if (!list.IsMyParent(x, y, x, y - 1))
                    list.SpawnTile("Forward", x, y, x, y - 1, 90);
            if (rt != 180)
                if (!list.IsMyParent(x, y, x, y + 1))
                    list.SpawnTile("Forward", x, y, x, y + 1, 90);
        }
    }
    /// <summary>
    /// Runs on each activation from the pool, so all per-use flags are reset here.
    /// </summary>
    private void OnEnable()
    {
        DespawnDistance = SpawnDistance + 130;
        player = GameObject.FindGameObjectWithTag("Player");
        pos = transform.position;
        TilesSpawned = false;
        SecondStart = false;
        // Grid y comes from world x and grid x from world z, each divided by 90 and truncated
        // toward zero. For example, z = 200 gives x = 2, while both -50 and 50 give 0.
        y = (int)(pos.x / 90f);
        x = (int)(pos.z / 90f);
        // The grid is the tls field of the Main component on the object tagged MainCamera.
        list = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<Main>().tls;
    }
    private void OnDisable()
    {
        // Skips when no grid has been fetched, and empties the cell only if its recorded name
        // still equals this tile's tag.
        if (list != null)
        if (list.GetName(x, y) == tag)
        {
            list.Clean(x, y);
        }
    }
    void Update()
    {
        // Position, grid and yaw are read again here, one frame after OnEnable. SecondStart limits
        // this to once per activation.
        if (!SecondStart)
        {
            list = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<Main>().tls;
            TilesSpawned = false;
            pos = transform.position;
            // Rotation is rounded to whole degrees, so a yaw like 89.99 reads 90 and 359.99 reads 0.
            rt = Mathf.RoundToInt(transform.eulerAngles.y) % 360;
            y = (int)(pos.x / 90f);
            x = (int)(pos.z / 90f);
            xp1 = list.IsMyParent(x, y, x + 1, y);
            xm1 = list.IsMyParent(x, y, x - 1, y);
            yp1 = list.IsMyParent(x, y, x, y + 1);
            ym1 = list.IsMyParent(x, y, x, y - 1);
            SecondStart = true;
        }
        // Measured from the position captured at the first Update, not from the live transform.
        distance = Vector3.Distance(pos, player.transform.position);
        // Within 100 units the tile locks its cell once, and it unlocks the cell once after the
        // player leaves that range. The locked flag keeps Lock and Unlock calls paired.
        if (distance < 100)
        {
            if (!locked)
            {
                locked = true;
                list.Lock(x, y);
            }
        }
        else
        {
            if (locked)
            {
                locked = false;
                list.Unlock(x, y);
            }
        }
        // Neighbours are requested once while the player is inside 153, and past 283 the tile
        // returns to the pool. Between the two radii TilesSpawned is cleared, so a later approach
        // inside 153 requests neighbours again.
        if (distance < SpawnDistance && !TilesSpawned)
        {
            SpawnTiles();
            TilesSpawned = true;
            stage = 1;
        }
        else if (distance > DespawnDistance)
        {
            EasyObjectPool.instance.ReturnObjectToPool(gameObject);
        }

        else if (distance < DespawnDistance && distance > SpawnDistance)
        {
            TilesSpawned = false;
            stage = 2;
        }
        // Pressing G requests neighbours at once if none were requested during the current
        // approach.
        if (Input.GetKeyDown(KeyCode.G) && !TilesSpawned)
        {
            SpawnTiles();
            TilesSpawned = true;
        }
    }
}
