/*
 * Keeps a pool of inactive enemy instances and places them around the level. Init sums the
 * per-type caps, builds the pool with GenerateEnemies, places a first batch, and then adds a batch
 * every 10 seconds until StopGeneration cancels it. Each placement rolls a weighted random type in
 * GetEnemyTypeToAdd and finds a free pooled enemy of that type in GetEnemyToAdd. AddEnemy then
 * sets it on an Untagged spawn point for its habitat, or at an offset from the player.
 * totalEnemies, shared by AddEnemy and ReduceEnemies, keeps placement within maxEnemies. Init must
 * run before any placement, since it creates enemyList.
 */
using UnityEngine;
using System.Collections.Generic;

public class EnemyGenerator : MonoBehaviour
{
    /// <summary>
    /// Parent of every pooled instance; Init moves it under the parent of this object's root, so
    /// the pool no longer sits beneath the generator.
    /// </summary>
    public Transform enemyPool;
    /// <summary>
    /// Prefabs by type slot 0 to 8, in the order GenerateAllEnemies uses; when the extra is
    /// kExtraMate, Init puts the mate prefab in slot 8 before the pool is built.
    /// </summary>
    public Enemy[] enemies;
    public Enemy mate;
    /// <summary>
    /// Each of these four holds spawn points as children; AddEnemy picks a child at random, prefers
    /// one no camera renders, and takes it only while its tag is Untagged.
    /// </summary>
    public Transform waterPoints;
    public Transform beachPoints;
    public Transform islandPoints;
    public Transform marineLifePoints;
    /// <summary>
    /// Base distance from the player for enemies placed relative to it; GetAddValue adds a random
    /// 10 to 29 on top.
    /// </summary>
    public float placementDifference;
    /// <summary>
    /// Pool size per type; their sum becomes maxEnemies in Init.
    /// </summary>
    public int maxMale;
    public int maxFemaleSwimmer1;
    public int maxFemaleBeach;
    public int maxFemaleLand;
    public int maxSmallShark;
    public int maxBigShark;
    public int maxEagle;
    public int maxTurtles;
    public int maxDolphins;
    /// <summary>
    /// Sum of all per-type caps, set in Init; it is both the ceiling for totalEnemies and the upper
    /// bound of the type roll.
    /// </summary>
    int maxEnemies;
    /// <summary>
    /// Counts enemies placed and not yet reduced; AddEnemy adds one per placement that succeeds, and
    /// ReduceEnemies subtracts one per removal.
    /// </summary>
    int totalEnemies;
    /// <summary>
    /// Frame time summed over the rolls of one GetEnemyToAdd search; GetEnemyTypeToAdd gives up once it
    /// passes the cap, so a search that finds no free enemy ends.
    /// </summary>
    float searchTime;
    /// <summary>
    /// Pooled and special instances; created in Init, so no placement may run before it.
    /// </summary>
    List<Enemy> enemyList;

    void Start()
    {
    }

    void OnDestroy()
    {
        // Cancels the repeating placement so no batch runs once this object is gone.
        StopGeneration();
    }

    /// <summary>
    /// The call order fixes which prefab slot each cap applies to; slot 8 may hold the mate prefab
    /// instead of dolphins.
    /// </summary>
    void GenerateAllEnemies()
    {
        GenerateEnemies(0, maxMale);
        GenerateEnemies(1, maxFemaleSwimmer1);
        GenerateEnemies(2, maxFemaleBeach);
        GenerateEnemies(3, maxFemaleLand);
        GenerateEnemies(4, maxSmallShark);
        GenerateEnemies(5, maxBigShark);
        GenerateEnemies(6, maxEagle);
        GenerateEnemies(7, maxTurtles);
        GenerateEnemies(8, maxDolphins);
    }

    /// <summary>
    /// Creates maxCount inactive copies of enemies[index], reset and parented to the pool; a cap of
    /// zero adds none.
    /// </summary>
    void GenerateEnemies(int index, int maxCount)
    {
        for (int i = 0; i < maxCount; i++)
        {
            Enemy currentEnemy = Instantiate(enemies[index]) as Enemy;
            currentEnemy.Reset();
            currentEnemy.gameObject.SetActive(false);
            enemyList.Add(currentEnemy);
            currentEnemy.transform.parent = enemyPool;
        }
    }

    /// <summary>
    /// Rolls a type, takes the first free pooled enemy of it, and on failure rerolls a different
    /// type; it returns null once GetEnemyTypeToAdd hits its time cap and hands back kEnemyNone.
    /// </summary>
    Enemy GetEnemyToAdd()
    {
        Enemy enemy = null;

        // Reset here so each search gets its full budget of rolls.
        searchTime = 0;
        Constants.EnemyType type = GetEnemyTypeToAdd(Constants.EnemyType.kEnemyNone);
        bool shouldRunAgain = true;

        do
        {
            for (int i = 0; i < enemyList.Count; i++)
            {
                if (enemyList[i].IsFree() && enemyList[i].Type == type)
                {
                    enemy = enemyList[i];
                    break;
                }
            }

            if (enemy != null)
            {
                shouldRunAgain = false;
            }
            else
            {
                // The reroll only avoids the type just tried, so an earlier failed type can come
                // up again; the shared searchTime cap is what ends the loop.
                type = GetEnemyTypeToAdd(type);
                if (type == Constants.EnemyType.kEnemyNone)
                {
                    enemy = null;
                    shouldRunAgain = false;
                }
            }

        } while (shouldRunAgain);

        return enemy;
    }

    /// <summary>
    /// Rolls 1 to maxEnemies and maps the roll to a type by fixed bands; it rerolls while the
    /// result equals oldType, so passing kEnemyNone keeps the first roll.
    /// </summary>
    Constants.EnemyType GetEnemyTypeToAdd(Constants.EnemyType oldType)
    {
        Constants.EnemyType type = Constants.EnemyType.kEnemyNone;

        do
        {
            // Random.Range with ints excludes the upper bound, so val runs from 1 to maxEnemies;
            // e.g. a total of 38 gives 1 to 38.
            int val = Random.Range(0, maxEnemies) + 1;
            type = Constants.EnemyType.kEnemyMale;

            // Each test is reached only if the earlier ones failed, so the bands are 1-6 male,
            // 7-14 swimmer, 15-16 beach, 17-18 land, 19-24 small shark, 25-26 big shark, 27-30
            // eagle, 31-34 turtle and 35-38 dolphin; a roll above 38 keeps the male default set
            // just above.
            if (val <= 6)
            {
                type = Constants.EnemyType.kEnemyMale;
            }
            else if (val <= 14 && val >= 6)
            {
                type = Constants.EnemyType.kEnemyFemaleSwimmer;
            }
            else if (val <= 16 && val >= 14)
            {
                type = Constants.EnemyType.kEnemyFemaleBeach;
            }
            else if (val <= 18 && val >= 16)
            {
                type = Constants.EnemyType.kEnemyFemaleLand;
            }
            else if (val <= 24 && val >= 18)
            {
                type = Constants.EnemyType.kEnemySmallShark;
            }
            else if (val <= 26 && val >= 24)
            {
                type = Constants.EnemyType.kEnemyBigShark;
            }
            else if (val <= 30 && val >= 26)
            {
                type = Constants.EnemyType.kEnemyEagle;
            }
            else if (val <= 34 && val >= 30)
            {
                type = Constants.EnemyType.kEnemyTurtle;
            }
            else if (val <= 38 && val >= 34)
            {
                type = Constants.EnemyType.kEnemyDolphin;
            }

            // Time.deltaTime does not change within one search, so this caps the rolls of one
            // GetEnemyToAdd by count rather than real time; with a 0.02 s frame the limit of 0.24 is
            // passed after 13 tries.
            searchTime += Time.deltaTime;
            if (searchTime > 0.24f)
            {
                type = Constants.EnemyType.kEnemyNone;
                break;
            }
           
        } while (type == oldType);

        return type;
    }

    /// <summary>
    /// Target of the InvokeRepeating set up in Init, run every 10 seconds.
    /// </summary>
    void PlaceRegularEnemies()
    {
        PlaceEnemies(false);
    }

    /// <summary>
    /// Places a batch only while totalEnemies is below maxEnemies; areInitialOnes brings placement
    /// distances closer to the player.
    /// </summary>
    void PlaceEnemies(bool areInitialOnes, int maxEnemiesToPlace = -1)
    {
        if (totalEnemies < maxEnemies)
        {
            int enemyCount = 0;
            int val = maxEnemies - totalEnemies;
            // With more than 5 slots left and no explicit count, Random.Range(2, 5) + 1 gives 3 to
            // 5 enemies; with 5 or fewer left, each call places one, whatever maxEnemiesToPlace
            // says.
            if (maxEnemiesToPlace == -1 && val > 5)
            {
                enemyCount = Random.Range(2, 5) + 1;
            }
            else if (val <= 5)
            {
                enemyCount = 1;
            }
            else
            {
                enemyCount = maxEnemiesToPlace;
            }
            // Only player-relative enemies use these: the first three go straight back, left and
            // right of the player, and the fourth and fifth go right and left again with a random
            // offset whose z part is negated.
            Vector3[] enemyDirs = new Vector3[enemyCount];
            Vector2[] randVectors = new Vector2[enemyCount];
            int i = 0;

            enemyDirs[0] = Vector3.back;
            randVectors[0] = Vector2.zero;

            if (enemyCount > 1)
            {
                enemyDirs[1] = Vector3.left;
                randVectors[1] = Vector2.zero;
            }

            if (enemyCount > 2)
            {
                enemyDirs[2] = Vector3.right;
                randVectors[2] = Vector2.zero;
            }

            if (enemyCount > 3)
            {
                enemyDirs[3] = Vector3.right;
                Vector2 vec = GetXAndZRandomAddValues(areInitialOnes);
                randVectors[3] = new Vector2(vec.x, -vec.y);
            }

            if (enemyCount > 4)
            {
                enemyDirs[4] = Vector3.left;
                Vector2 vec = GetXAndZRandomAddValues(areInitialOnes);
                randVectors[4] = new Vector2(-vec.x, -vec.y);
            }

            // Each AddEnemy may place nothing, for want of a free enemy or a free point; the loop
            // still runs its full count, so a batch can add fewer than enemyCount.
            for (i = 0; i < enemyCount; i++)
            {
                AddEnemy(enemyDirs[i], areInitialOnes, randVectors[i], null);
            }
        }
    }

    /// <summary>
    /// Distance for player-relative placement: placementDifference plus 10 to 29, with 10 to 29
    /// taken off again for the first batch; with placementDifference 50, a regular enemy lands 60
    /// to 79 away and an initial one 31 to 69.
    /// </summary>
    float GetAddValue(bool areInitialOnes)
    {
        float val = placementDifference;
        val += Random.Range(10, 30);
        if (areInitialOnes)
        {
            val -= Random.Range(10, 30);
        }
        return val;
    }

    /// <summary>
    /// Random x and z shifts of 30 to 69 each; for the first batch 30 to 49 is subtracted, giving
    /// -19 to 39.
    /// </summary>
    Vector2 GetXAndZRandomAddValues(bool areInitialOnes)
    {
        int a = Random.Range(30, 70);
        int b = Random.Range(30, 70);
        if (areInitialOnes)
        {
            a -= Random.Range(30, 50);
            b -= Random.Range(30, 50);
        }
        return new Vector2(a, b);
    }

    /// <summary>
    /// Takes the given enemy or, if null, one from GetEnemyToAdd. Swimmers and sharks go on water
    /// points, males and beach females on beach points, land females on island points, dolphins and
    /// turtles on marine points, and any other type at an offset from the player.
    /// </summary>
    void AddEnemy(Vector3 dir, bool areInitialOnes, Vector2 addVector, Enemy enemy)
    {
        if (enemy == null)
        {
            enemy = GetEnemyToAdd(); 
        }
        
        Transform parent = null;
        bool shouldUsePoints = true;
        if (enemy != null)
        {
            Vector3 pos = Vector3.zero;
            if (enemy.type == Constants.EnemyType.kEnemyFemaleSwimmer || enemy.type == Constants.EnemyType.kEnemySmallShark
                || enemy.type == Constants.EnemyType.kEnemyBigShark)
            { 
                // Tries childCount + 1 random children and stops at the first one no camera
                // renders; if every try is visible, the last pick is still used.
                for (int i = 0; i <= waterPoints.childCount; i++)
                {
                    parent = waterPoints.GetChild(Random.Range(0, waterPoints.childCount));
                    if (!parent.renderer.isVisible)
                    {
                        break;
                    }
                }
                
                if (parent != null)
                {
                    pos = parent.position;
                }
            }
            else if (enemy.type == Constants.EnemyType.kEnemyMale || enemy.type == Constants.EnemyType.kEnemyFemaleBeach)
            {
                for (int i = 0; i <= beachPoints.childCount; i++)
                {
                    parent = beachPoints.GetChild(Random.Range(0, beachPoints.childCount));
                    if (!parent.renderer.isVisible)
                    {
                        break;
                    }
                }

                if (parent != null)
                {
                    pos = parent.position;
                }
            }
            else if (enemy.type == Constants.EnemyType.kEnemyFemaleLand)
            {
                for (int i = 0; i <= islandPoints.childCount; i++)
                {
                    parent = islandPoints.GetChild(Random.Range(0, islandPoints.childCount));
                    if (!parent.renderer.isVisible)
                    {
                        break;
                    }
                }

                if (parent != null)
                {
                    pos = parent.position;
                }
            }
            else if (enemy.type == Constants.EnemyType.kEnemyDolphin || enemy.type == Constants.EnemyType.kEnemyTurtle)
            {
                for (int i = 0; i <= marineLifePoints.childCount; i++)
                {
                    parent = marineLifePoints.GetChild(Random.Range(0, marineLifePoints.childCount));
                    if (!parent.renderer.isVisible)
                    {
                        break;
                    }
                }

                if (parent != null)
                {
                    pos = parent.position;
                }
            }
            else
            {
                shouldUsePoints = false;
                pos = GameController.SharedController().player.transform.TransformPoint(dir * GetAddValue(areInitialOnes));
                pos.x += addVector.x;
                pos.z += addVector.y;
                pos.y = GameController.SharedController().player.transform.position.y;
            }

            // A zero position means no spot was found, so the enemy stays inactive and uncounted.
            if (pos != Vector3.zero)
            {
                if (shouldUsePoints)
                {
                    // Only a point still Untagged is taken; tagging it Occupied keeps later
                    // enemies off it, and if it is already taken this enemy is left unplaced.
                    if (parent != null && parent.CompareTag("Untagged"))
                    {
                        parent.tag = "Occupied";
                        enemy.transform.position = pos;
                        enemy.gameObject.SetActive(true);
                        enemy.Init(parent);
                        totalEnemies++;
                    }
                }
                else
                {
                    // Player-relative enemies start at height 100 and are handed to Place after
                    // Init.
                    pos.y = 100f;
                    enemy.transform.position = pos;
                    enemy.gameObject.SetActive(true);
                    enemy.Init(null);
                    totalEnemies++;
                    enemy.Place();
                }
            }
        }
    }

    /// <summary>
    /// Puts a group in one of three formations around the player, chosen by a roll of 0 to 14: 0-4
    /// behind, 5-9 to the left and 10-14 to the right, each as nearly parallel directions spread by
    /// placeRange.
    /// </summary>
    void AddSpecialEnemy(Constants.ExtraType extra, int extraCount, Constants.EnemyType parentType)
    {
        int index = 0;
        int ran = Random.Range(0, 15);
        bool doesExist = false;

        Vector3 dir1 = Vector3.zero; 
        Vector3 dir2 = Vector3.zero; 
        Vector3 dir3 = Vector3.zero;
        Vector3 dir4 = Vector3.zero;

        float placeRange = 0.04f;
        if (ran < 5)
        {
            dir1 = new Vector3(-placeRange, 0, -1);
            dir2 = new Vector3(0, 0, -1);
            dir3 = new Vector3(placeRange, 0, -1);
            dir4 = new Vector3(placeRange * 1.5f, 0, -1);
        }
        else if (ran < 10)
        {
            dir1 = new Vector3(-1, 0, -placeRange);
            dir2 = new Vector3(-1, 0, 0);
            dir3 = new Vector3(-1, 0, placeRange);
            dir4 = new Vector3(-1, 0, placeRange * 1.5f);
        }
        else if (ran < 15)
        {
            dir1 = new Vector3(1, 0, -placeRange);
            dir2 = new Vector3(1, 0, 0);
            dir3 = new Vector3(1, 0, placeRange);
            dir4 = new Vector3(1, 0,  placeRange * 1.5f);
        }
        
        // Distance is GetAddValue(false) + 30; e.g. with placementDifference 50 and a roll of 20
        // it is 100, so dir1 (-0.04, 0, -1) becomes local (-4, 0, -100) before every position gets
        // the same random x/z shift.
        float addVal = GetAddValue(false);
        addVal += 30;
        Vector2 addVec = GetXAndZRandomAddValues(false);

        Vector3 pos1 = GameController.SharedController().player.transform.TransformPoint(dir1 * addVal);
        Vector3 pos2 = GameController.SharedController().player.transform.TransformPoint(dir2 * addVal);
        Vector3 pos3 = GameController.SharedController().player.transform.TransformPoint(dir3 * addVal);
        Vector3 pos4 = GameController.SharedController().player.transform.TransformPoint(dir4 * addVal);

        pos1.x += addVec.x;
        pos1.z += addVec.y;
        pos2.x += addVec.x;
        pos2.z += addVec.y;
        pos3.x += addVec.x;
        pos3.z += addVec.y;
        pos4.x += addVec.x;
        pos4.z += addVec.y;

        AddSpecialEnemy(enemies[index], pos1);
        AddSpecialEnemy(enemies[index], pos2);
        AddSpecialEnemy(enemies[index], pos3);
        if (doesExist)
        {
            AddSpecialEnemy(enemies[index], pos4);
        }
    }

    /// <summary>
    /// Creates a fresh instance at pos, already active and initialised, and adds it to the pool
    /// list; unlike AddEnemy, it does not raise totalEnemies.
    /// </summary>
    void AddSpecialEnemy(Enemy prefab, Vector3 pos)
    {
        Enemy currentEnemy = Instantiate(prefab) as Enemy;
        currentEnemy.Reset();
        currentEnemy.transform.position = pos;
        currentEnemy.gameObject.SetActive(true);
        enemyList.Add(currentEnemy);
        currentEnemy.transform.parent = enemyPool;
        currentEnemy.Init(null);
    }

    /// <summary>
    /// Must run once before any placement: it sets maxEnemies, clears the count, builds the pool,
    /// places the first batch and schedules a batch every 10 seconds, the first 10 seconds after
    /// this call.
    /// </summary>
    public void Init(Constants.ExtraType extra, int extraCount, Constants.EnemyType parentType)
    {
        enemyPool.transform.parent = transform.root.parent;
        maxEnemies = maxMale + maxFemaleSwimmer1 + maxFemaleBeach + maxFemaleLand + maxSmallShark + maxBigShark + maxEagle + maxTurtles + maxDolphins;
        totalEnemies = 0;

        enemyList = new List<Enemy>();
        
        if (extra == Constants.ExtraType.kExtraMate)
        {
            enemies[8] = mate;
        }
        
        GenerateAllEnemies();
        PlaceEnemies(true);
        InvokeRepeating("PlaceRegularEnemies", 10.0f, 10.0f);
    }

    /// <summary>
    /// Called when an enemy leaves play, and the count drops by one in every case. Plain enemies
    /// are reset for reuse, while enemies with an extra are removed from the list and destroyed,
    /// but only if the list holds them.
    /// </summary>
    public void ReduceEnemies(Enemy enemy)
    {
        totalEnemies--;
        if (enemy.extra == Constants.ExtraType.kExtraNone)
        {
            enemy.Reset();
        }
        else
        {
            if (enemyList.Contains(enemy))
            {
                enemyList.Remove(enemy);
                Destroy(enemy.gameObject);
            }
        }
    }

    /// <summary>
    /// CancelInvoke with no name stops every Invoke on this component, here the repeating batch
    /// placement.
    /// </summary>
    public void StopGeneration()
    {
        CancelInvoke();
    }
}
