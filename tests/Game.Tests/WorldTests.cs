/*
 * Exercises the game's world-building, streaming, ring, day-and-night, ocean and interactable code
 * by building small scenes from GameObjects and components, then calling the world code directly
 * or advancing the engine with Frames or "wait" commands, and asserting on transforms, components,
 * shader properties and written files. The private helpers at the bottom build the shared pieces:
 * terrain tiles, boxes, road points, chunk objects, players, the ring and a day-and-night cycle.
 * Several tests touch static state such as Player.localPlayer, MapSettings.instance, registered
 * resources, Time.timeScale or BossFightHandler.IN_BOSS_FIGHT. Tests that change a static by hand
 * put it back in a finally block. Tests that need a running match are bracketed by
 * ProgramTests.StartAndEnterMatch and ProgramTests.LeaveRun.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using AmplifyImpostors;
using Crest;
using DeepSky.Haze;
using EasyRoads3Dv3;
using FMODUnity;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;
using UnityEngine.StandIn;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>The level designer's terrain tools, physics roads, water height, settled props, world chunks and streaming, the world's export tools, day and night, the ocean's shore data, the ring and the world's interactables.</summary>
public class WorldTests : EngineTest
{
    /// <summary>Each test runs as an offline match.</summary>
    public WorldTests()
    {
        // xUnit builds a new instance of the class for every test, so this puts each test into
        // offline mode before its body runs.
        Landfall.Network.PhotonServerConnector.SetNetworkMatch(false);
    }

    // Level designer: fix terrain and place buildings/vegetation.

    [Fact]
    public void FixGrassRewritesEveryDetailPrototypeAndTheWindOfEachTerrain()
    {
        // A flat tile at 0.2 of its 100 height, so its surface sits at 20 everywhere; the two
        // empty prototypes are what FixGrass is expected to overwrite in place.
        Terrain terrain = MakeTerrain("Terrain_0_0", Vector3.zero, new Vector3(64, 100, 64), 0.2f);
        terrain.terrainData.detailPrototypes = new[] { new DetailPrototype(), new DetailPrototype() };
        TerrainFixer fixer = Make<TerrainFixer>();
        Texture2D grass = new Texture2D(4, 4);
        Texture2D flowers = new Texture2D(4, 4);
        fixer.detailTextures = new[] { grass, flowers };
        fixer.detailColor = new[] { new Color(0.5f, 0.5f, 0.5f, 1f), Color.white };
        fixer.detailSizeMultiplier = new[] { 0.5f, 2f };
        fixer.minSize = 1f;
        fixer.maxSize = 2f;
        fixer.windSpeed = 0.3f;
        fixer.detailDensity = 0.6f;
        fixer.grassTint = Color.green;
        fixer.billboard = true;

        // One call is expected to rewrite the prototypes, the wind and the density of the terrain
        // found in the scene, and to move that terrain to layer 12.
        fixer.FixGrass();

        DetailPrototype[] prototypes = terrain.terrainData.detailPrototypes;
        Assert.Same(grass, prototypes[0].prototypeTexture);
        Assert.Same(flowers, prototypes[1].prototypeTexture);
        // A detailColor red of 0.5 is expected back as 0.49 on the healthy colour, so the colour
        // is not passed through unchanged.
        Assert.Equal(0.49f, prototypes[0].healthyColor.r, 4);
        // The sizes are minSize and maxSize scaled by each prototype's multiplier: 1 × 0.5 = 0.5
        // for the first minimum height, 2 × 0.5 = 1 for the first maximum width, and 2 × 2 = 4 for
        // the second maximum height.
        Assert.Equal(0.5f, prototypes[0].minHeight, 4);
        Assert.Equal(1f, prototypes[0].maxWidth, 4);
        Assert.Equal(4f, prototypes[1].maxHeight, 4);
        Assert.Equal(DetailRenderMode.GrassBillboard, prototypes[1].renderMode);
        // The single windSpeed of 0.3 is expected to drive both the waving strength and the waving
        // amount.
        Assert.Equal(0.3f, terrain.terrainData.wavingGrassStrength);
        Assert.Equal(0.3f, terrain.terrainData.wavingGrassAmount);
        Assert.Equal(Color.green, terrain.terrainData.wavingGrassTint);
        Assert.Equal(0.6f, terrain.detailObjectDensity);
        Assert.Equal(12, terrain.gameObject.layer);
    }

    [Fact]
    public void FixTexturesSwapsOnlyTheLayersMarkedForReplacement()
    {
        Terrain terrain = MakeTerrain("Terrain_0_0", Vector3.zero, new Vector3(64, 100, 64), 0.2f);
        TerrainLayer sand = new TerrainLayer();
        TerrainLayer rock = new TerrainLayer();
        TerrainLayer moss = new TerrainLayer();
        // Three layers on the tile, but only two replacement entries, so the third layer has no
        // entry at all.
        terrain.terrainData.terrainLayers = new[] { sand, rock, moss };
        TerrainLayer grass = new TerrainLayer();
        TerrainFixer fixer = Make<TerrainFixer>();
        fixer.groundLayers = new[]
        {
            new TerrainLayerReplacement { replace = false, layer = grass },
            new TerrainLayerReplacement { replace = true, layer = grass },
        };

        // Entry 0 has replace off and entry 1 has it on, so only index 1 becomes grass; moss at
        // index 2 has no entry and has to survive as well.
        fixer.FixTextures();

        Assert.Equal(new[] { sand, grass, moss }, terrain.terrainData.terrainLayers);
    }

    [Fact]
    public void FixTerrainMovesTheTerrainsRootToTheWorldCorner()
    {
        GameObject world = new GameObject("World");
        Terrain terrain = MakeTerrain("Terrain_0_0", new Vector3(10, 0, 10), new Vector3(64, 100, 64), 0.2f);
        // The tile sits under a World root, and FixTerrain is expected to move that root, not the
        // tile.
        terrain.transform.SetParent(world.transform);

        Make<TerrainFixer>().FixTerrain();

        // The root lands at (-1024, 98, -1024) even though the tile started at (10, 0, 10) inside
        // it.
        Assert.Equal(new Vector3(-1024, 98, -1024), world.transform.position);
    }

    [Fact]
    public void FixCollisionGroundsABuildingAndPushesItAwayFromWhatItOverlaps()
    {
        // A height01 of 1 with a 120 height puts the ground at y 120, the height the house starts
        // at.
        Terrain terrain = MakeTerrain("Terrain_0_0", Vector3.zero, new Vector3(64, 120, 64), 1f);
        terrain.gameObject.layer = 12;
        // The rock is 80 wide and centred at x 0, so it spans x -40 to 40 and overlaps the house
        // at x 5.
        MakeBox("Rock", new Vector3(0, 120, 20), new Vector3(80, 4, 10));
        TerrainCollidable house = Make<TerrainCollidable>("House");
        house.transform.position = new Vector3(5, 120, 20);
        // The mask selects layer 12, the layer the terrain was given above, so the house treats
        // the tile as its ground.
        house.terrainMask = 1 << 12;
        house.moveAround = true;

        // FixCollision is expected to keep the house and shift it only along x, from 5 to 30,
        // while y stays on the ground at 120 and z stays at 20.
        Make<TerrainFixer>().FixCollision();

        // Unity overloads == so a destroyed object compares equal to null; the tests use == rather
        // than Assert.Null, because Assert.Null would see a non-null managed reference.
        Assert.True(house != null);
        Assert.Equal(30f, house.transform.position.x, 3);
        Assert.Equal(120f, house.transform.position.y, 3);
        Assert.Equal(20f, house.transform.position.z, 3);
    }

    [Fact]
    public void CollideDeletesABuildingThatLosesAnOverlap()
    {
        Terrain terrain = MakeTerrain("Terrain_0_0", Vector3.zero, new Vector3(200, 120, 200), 1f);
        terrain.gameObject.layer = 12;

        // Each house gets a Walls box as its own child, centred 5 above its position, so the walls
        // span from the house position up 10 units and are buildingSize wide.
        TerrainCollidable MakeHouse(Vector3 position, int power, bool destroyOnOtherRoot, float width = 8f)
        {
            TerrainCollidable house = Make<TerrainCollidable>();
            house.transform.position = position;
            house.terrainMask = 1 << 12;
            house.destructionPower = power;
            house.destroyOnOtherRoot = destroyOnOtherRoot;
            house.buildingSize = new Vector3(width, 10, width);
            MakeBox("Walls", position + Vector3.up * 5, house.buildingSize, house.transform);
            return house;
        }

        // strong (power 2, 8 wide at x 20) and weak (power 1, 30 wide at x 24) overlap each other,
        // so the pair shows which destructionPower wins.
        TerrainCollidable strong = MakeHouse(new Vector3(20, 120, 20), 2, false);
        TerrainCollidable weak = MakeHouse(new Vector3(24, 120, 20), 1, false, 30f);
        // jealous and sheltered both have destroyOnOtherRoot set; the Fence next to jealous is a
        // plain box on the default layer under its own root, while the Bush next to sheltered is
        // moved to layer 21.
        TerrainCollidable jealous = MakeHouse(new Vector3(100, 120, 20), 0, true);
        MakeBox("Fence", new Vector3(103, 122, 20), new Vector3(1, 4, 1));
        TerrainCollidable sheltered = MakeHouse(new Vector3(150, 125, 20), 0, true);
        MakeBox("Bush", new Vector3(152, 125, 20), new Vector3(1, 4, 1)).layer = 21;
        // sunken starts 20 below the terrain surface of 120, with the highest power and
        // destroyOnOtherRoot off, next to a Pier box.
        TerrainCollidable sunken = MakeHouse(new Vector3(100, 100, 150), 5, false);
        MakeBox("Pier", new Vector3(102, 100, 150), new Vector3(1, 4, 1));

        // Collide is called on each house in turn, so a house already destroyed by an earlier call
        // is still visited here.
        foreach (TerrainCollidable house in new[] { strong, weak, jealous, sheltered, sunken })
        {
            house.Collide();
        }

        Assert.True(strong != null);
        // The weaker of the overlapping pair is removed and the stronger kept.
        Assert.True(weak == null);
        // The Fence overlap on another root removes jealous, while the Bush on layer 21 does not
        // remove sheltered.
        Assert.True(jealous == null);
        Assert.True(sheltered != null);
        // sheltered started at y 125 and is expected to come down to the terrain surface at 120.
        Assert.Equal(120f, sheltered.transform.position.y, 3);
        // The house buried below the ground is removed despite having the highest power.
        Assert.True(sunken == null);
    }

    [Fact]
    public void FixSettleDropsEachBuildingOntoWhatIsBelowIt()
    {
        // The ground box is 2 thick and centred at y -1, so its top face is at y 0.
        MakeBox("Ground", new Vector3(0, -1, 0), new Vector3(100, 2, 100));
        TerrainCollidable house = Make<TerrainCollidable>();
        house.transform.position = new Vector3(3, 4, 3);

        // The house is expected to drop from y 4 straight down to the top face at 0, keeping x and
        // z.
        Make<TerrainFixer>().FixSettle();

        Assert.Equal(new Vector3(3, 0, 3), house.transform.position);
    }

    [Fact]
    public void FixSmoothingFlattensTheGroundUnderTheBuildingAndStitchesTheNeighbourTile()
    {
        // West stands at 30 (0.3 × 100) and east at 10, so a wrong edge shows up as a 20-unit
        // step. With 65 samples over 64 units, GetHeight sample indices line up with world units
        // on each tile.
        Terrain west = MakeTerrain("Terrain_0_0", Vector3.zero, new Vector3(64, 100, 64), 0.3f);
        Terrain east = MakeTerrain("Terrain_1_0", new Vector3(64, 0, 0), new Vector3(64, 100, 64), 0.1f);
        SmoothTerrainUnderBuilding smoother = Make<SmoothTerrainUnderBuilding>();
        smoother.transform.position = new Vector3(20, 50, 30);

        // The smoother at (20, 50, 30) is expected to flatten the west tile to 50 around samples
        // (20, 30), (24, 30) and (20, 26), but not as far out as (40, 30).
        Make<TerrainFixer>().FixSmoothing();

        Assert.Equal(50f, west.terrainData.GetHeight(20, 30), 2);
        Assert.Equal(50f, west.terrainData.GetHeight(24, 30), 2);
        Assert.Equal(50f, west.terrainData.GetHeight(20, 26), 2);
        Assert.Equal(30f, west.terrainData.GetHeight(40, 30), 2);
        // The stitch: east's first column takes west's 30 so the shared edge matches, while the
        // next column in stays at east's own 10.
        Assert.Equal(30f, west.terrainData.GetHeight(0, 10), 2);
        Assert.Equal(30f, east.terrainData.GetHeight(0, 10), 2);
        Assert.Equal(10f, east.terrainData.GetHeight(1, 10), 2);
    }

    [Fact]
    public void TreeReplacementSinksAndCullsOnlyObjectsOfItsKind()
    {
        // Seeding Unity's random generator makes the first Cull, which runs at the default
        // cullChance, give the same outcome every run.
        Random.InitState(7);
        Terrain terrain = MakeTerrain("Terrain_0_0", Vector3.zero, new Vector3(64, 100, 64), 0.2f);
        GameObject bigPine = PlaceOn(terrain, "Pine", new Vector3(10, 20, 10));
        bigPine.transform.localScale = Vector3.one * 2f;
        GameObject smallPine = PlaceOn(terrain, "Pine", new Vector3(20, 20, 10));
        GameObject rock = PlaceOn(terrain, "Rock", new Vector3(30, 20, 10));
        // The curve maps a scale of s to a sink of s (linear from 0 at 0 to 4 at 4), so a pine at
        // scale 2 drops 2 and one at scale 1 drops 1.
        TreeReplacement pines = new TreeReplacement { replaceWithName = "Pine", moveDownPerScaleCurve = AnimationCurve.Linear(0, 0, 4, 4) };

        // PlantMe acts only on objects named like replaceWithName, so the rock keeps its y of 20
        // while the pines go to 18 and 19.
        pines.PlantMe();

        Assert.Equal(18f, bigPine.transform.position.y, 3);
        Assert.Equal(19f, smallPine.transform.position.y, 3);
        Assert.Equal(20f, rock.transform.position.y, 3);

        // With seed 7 and the default chance, this first cull keeps the big pine.
        pines.Cull();
        Assert.True(bigPine != null);

        // A chance of 1 culls every pine, and the rock still stays because its name does not
        // match.
        pines.cullChance = 1f;
        pines.Cull();

        Assert.True(bigPine == null);
        Assert.True(smallPine == null);
        Assert.True(rock != null);
        Assert.Equal(12, terrain.gameObject.layer);
    }

    [Fact]
    public void SmoothGroundForMeFlattensUnderEachObjectOfItsKindWithATemporarySmoother()
    {
        Terrain terrain = MakeTerrain("Terrain_0_0", Vector3.zero, new Vector3(64, 100, 64), 0.3f);
        // The hut sits at y 60 and the rock at y 50 horizontal (50, 30), on a tile whose ground is
        // at 30.
        PlaceOn(terrain, "Hut", new Vector3(20, 60, 30));
        PlaceOn(terrain, "Rock", new Vector3(50, 80, 30));
        TerrainFixer fixer = Make<TerrainFixer>();
        fixer.treeReplacements = new[] { new TreeReplacement { replaceWithName = "Hut", smoothingOffset = new Vector3(0, -10, 0) } };

        // SmoothGroundForMe is expected to add a smoother for each matching object, flatten to the
        // object's height plus smoothingOffset (60 − 10 = 50), and then remove the smoother again.
        fixer.treeReplacements[0].SmoothGroundForMe();

        Assert.Equal(50f, terrain.terrainData.GetHeight(20, 30), 2);
        Assert.Equal(30f, terrain.terrainData.GetHeight(50, 30), 2);
        Assert.True(fixer.GetComponent<SmoothTerrainUnderBuilding>() == null);
    }

    [Fact]
    public void PlaceCompoundGroupsOverlappingChildrenAndDropsEachOntoTheTerrain()
    {
        GameObject ground = MakeBox("Ground", new Vector3(0, -1, 0), new Vector3(200, 2, 200));
        // Only a collider on the "Terrain" layer counts as ground for the placer; its top face is
        // at y 0.
        ground.layer = LayerMask.NameToLayer("Terrain");
        TerrainPlacer placer = Make<TerrainPlacer>();
        // Shed spans x -1 to 1 and porch spans x 0.5 to 2.5, so the two overlap; the well at x 20
        // and the tower at x 40 overlap nothing.
        GameObject shed = MakeBox("Shed", new Vector3(0, 10, 0), new Vector3(2, 2, 2), placer.transform);
        GameObject porch = MakeBox("Porch", new Vector3(1.5f, 10, 0), new Vector3(2, 2, 2), placer.transform);
        GameObject well = MakeBox("Well", new Vector3(20, 15, 0), new Vector3(2, 2, 2), placer.transform);
        GameObject tower = MakeBox("Tower", new Vector3(40, 12, 0), new Vector3(2, 2, 2), placer.transform);
        GameObject foot = new GameObject("Foot");
        foot.transform.SetParent(tower.transform);
        // The foot is a ground point one unit below the tower's centre, so the tower should land
        // by the foot and not by its collider bounds.
        foot.transform.localPosition = new Vector3(0, -1, 0);
        foot.AddComponent<TerrainPlacerGroundPoint>();

        placer.PlaceCompound();

        // The overlapping pair is expected under a new child group of the placer, while the well
        // stays a direct child of the placer.
        Transform group = shed.transform.parent;
        Assert.NotNull(group.GetComponent<TerrainPlacerGroup>());
        Assert.Same(placer.transform, group.parent);
        Assert.Same(group, porch.transform.parent);
        Assert.Same(placer.transform, well.transform.parent);
        // Each piece is dropped so its collider bottom rests on y 0, and the porch keeps its x of
        // 1.5, so dropping moves only vertically.
        Assert.Equal(0f, shed.GetComponent<Collider>().bounds.min.y, 3);
        Assert.Equal(0f, porch.GetComponent<Collider>().bounds.min.y, 3);
        Assert.Equal(1.5f, porch.transform.position.x, 3);
        Assert.Equal(0f, well.GetComponent<Collider>().bounds.min.y, 3);
        // The ground point itself ends on y 0, which puts the tower's centre at 1.
        Assert.Equal(0f, foot.transform.position.y, 3);
    }

    [Fact]
    public void GroupObjetsMergesTwoGroupsThatALaterOverlapJoins()
    {
        TerrainPlacer placer = Make<TerrainPlacer>();
        // A and B overlap, and C and D overlap, but the two pairs are apart; Bridge spans x -1 to
        // 11 and touches all four, and it is added last, so it joins two groups that already
        // exist.
        MakeBox("A", new Vector3(0, 0, 0), new Vector3(2, 1, 1), placer.transform);
        MakeBox("B", new Vector3(1.5f, 0, 0), new Vector3(2, 1, 1), placer.transform);
        MakeBox("C", new Vector3(10, 0, 0), new Vector3(2, 1, 1), placer.transform);
        MakeBox("D", new Vector3(11.5f, 0, 0), new Vector3(2, 1, 1), placer.transform);
        MakeBox("Bridge", new Vector3(5, 0, 0), new Vector3(12, 1, 1), placer.transform);

        placer.GroupObjets();

        // The two groups must merge into exactly one group holding all five boxes.
        TerrainPlacerGroup group = Assert.Single(placer.GetComponentsInChildren<TerrainPlacerGroup>());
        Assert.Same(placer.transform, group.transform.parent);
        // The order of children inside the group is not fixed, so names are sorted before
        // comparing.
        Assert.Equal(new[] { "A", "B", "Bridge", "C", "D" }, Enumerable.Range(0, group.transform.childCount).Select(i => group.transform.GetChild(i).name).OrderBy(n => n));
    }

    [Fact]
    public void SnapToGroundOnStartLandsOnMapOrTerrainFacingAlongTheNormal()
    {
        // Only the ground is on the "Map" layer; the roof keeps the default layer.
        MakeBox("Ground", new Vector3(0, -1, 0), new Vector3(50, 2, 50)).layer = LayerMask.NameToLayer("Map");
        MakeBox("Roof", new Vector3(40, 5, 0), new Vector3(10, 2, 10));
        SnapToGround sign = Make<SnapToGround>();
        sign.auto = true;
        sign.transform.position = new Vector3(2, 30, 2);
        SnapToGround floating = Make<SnapToGround>();
        floating.auto = true;
        floating.transform.position = new Vector3(40, 30, 0);

        // With auto set, snapping happens in the first frame without any explicit call.
        Frames(1);

        Assert.Equal(new Vector3(2, 0, 2), sign.transform.position);
        // The sign faces along the hit normal, so its forward axis points straight up on flat
        // ground.
        Assert.True(Vector3.Angle(Vector3.up, sign.transform.forward) < 0.01f);
        // The object above the roof hits nothing on the "Map" layer and keeps its original
        // position.
        Assert.Equal(new Vector3(40, 30, 0), floating.transform.position);
    }

    [Fact]
    public void TerrainBlendingSendsItsValuesAndTurnsTheBlendOffWhileDisabled()
    {
        // The blend values are set between BeginBuild and EndBuild, so they are already in place
        // when the component starts.
        Engine.BeginBuild();
        TerrainBlending blending = Make<TerrainBlending>();
        MeshRenderer renderer = blending.gameObject.AddComponent<MeshRenderer>();
        blending.YOffset = 2f;
        blending.Falloff = 4f;
        blending.blendAlpha = 0.5f;
        Engine.EndBuild();

        // Reads one float from the renderer's property block through the base-class ShaderValue
        // helper.
        float Value(string property)
        {
            MaterialPropertyBlock block = new MaterialPropertyBlock();
            renderer.GetPropertyBlock(block);
            return ShaderValue<float>(block, "m_properties", property, "floatValue");
        }

        Frames(1);
        Assert.Equal(2f, Value("_YOffset"));
        // A Falloff of 4 is expected as 0.25 in the property named "_Fallof", which is its
        // reciprocal.
        Assert.Equal(0.25f, Value("_Fallof"));
        Assert.Equal(0.5f, Value("_BlendAlpha"));

        blending.enabled = false;
        // Disabling is expected to zero _BlendAlpha straight away, with no frame advanced.
        Assert.Equal(0f, Value("_BlendAlpha"));

        blending.enabled = true;
        // After re-enabling, one frame puts the alpha back to 0.5, and the other values are still
        // sent.
        Frames(1);
        Assert.Equal(0.5f, Value("_BlendAlpha"));
        Assert.Equal(2f, Value("_YOffset"));
    }

    // Build physics roads from road points.

    [Fact]
    public void RoadCreatorChainsJointedBallsEveryThirtyUnitsBetweenConnectedPoints()
    {
        // The ball template is parked 500 below the points so it is clear of the road being built.
        GameObject ball = MakeBox("Ball", new Vector3(0, -500, 0), Vector3.one);
        RoadCreator creator = Make<RoadCreator>();
        creator.ballSource = ball;
        RoadPoint start = MakePoint(creator.transform, "Start", new Vector3(0, 0, 0));
        RoadPoint far = MakePoint(creator.transform, "Far", new Vector3(95, 0, 0));
        RoadPoint near = MakePoint(creator.transform, "Near", new Vector3(0, 0, 40));
        // Start connects to far (95 along x) and to near (40 along z); neither of those lists
        // start back.
        start.connections = new[] { far, near };

        // Two frames are enough for the roads to be built without any explicit call.
        Frames(2);

        foreach (RoadPoint point in new[] { start, far, near })
        {
            // Every point gets its own segment body at the point's x, scaled to 1.2, with x and z
            // position frozen, so the segment can only move vertically.
            Assert.Equal(point.transform.position.x, point.mySegment.transform.position.x, 3);
            Assert.Equal(1.2f, point.mySegment.transform.localScale.x, 3);
            Assert.Equal(RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionZ, point.mySegment.GetComponent<Rigidbody>().constraints);
        }
        Road[] roads = creator.GetComponentsInChildren<Road>();
        // One road is built per connection, and each road records its end points.
        Assert.Equal(2, roads.Length);
        Road longRoad = roads.Single(r => r.lastPoint == far.gameObject);
        Assert.Same(start.gameObject, longRoad.firstPoint);
        // The 95-unit road gets two balls, at x 30 and x 60, as its children.
        Assert.Equal(2, longRoad.transform.childCount);
        Transform first = longRoad.transform.GetChild(0);
        Transform second = longRoad.transform.GetChild(1);
        Assert.Equal(30f, first.position.x, 3);
        Assert.Equal(60f, second.position.x, 3);
        ConfigurableJoint firstJoint = first.GetComponent<ConfigurableJoint>();
        // The chain runs start segment → first ball → second ball → far segment: the first ball's
        // joint holds the start, and the second ball has two joints, one to the first ball and one
        // to the far segment.
        Assert.Same(start.mySegment.GetComponent<Rigidbody>(), firstJoint.connectedBody);
        Assert.Equal(new[] { first.GetComponent<Rigidbody>(), far.mySegment.GetComponent<Rigidbody>() },
            second.GetComponents<ConfigurableJoint>().Select(j => j.connectedBody));
        // Joints allow limited angular z motion, with a linear limit of 2 and an angular z limit
        // of 35 degrees.
        Assert.Equal(ConfigurableJointMotion.Limited, firstJoint.angularZMotion);
        Assert.Equal(2f, firstJoint.linearLimit.limit);
        Assert.Equal(35f, firstJoint.angularZLimit.limit);

        Road shortRoad = roads.Single(r => r.lastPoint == near.gameObject);
        // The 40-unit road has no balls, so start's segment is jointed straight to near's segment.
        Assert.Equal(0, shortRoad.transform.childCount);
        Assert.Same(near.mySegment.GetComponent<Rigidbody>(), start.mySegment.GetComponents<ConfigurableJoint>().Single().connectedBody);
    }

    [Fact]
    public void ConnectToClosestHandsTheConnectionsToTheNearestPointWithinRange()
    {
        GameObject network = new GameObject("Network");
        // Merged and keeper are 10 apart in one parent, and each has one connection of its own.
        RoadPoint merged = MakePoint(network.transform, "Merged", new Vector3(0, 0, 0));
        RoadPoint keeper = MakePoint(network.transform, "Keeper", new Vector3(10, 0, 0));
        RoadPoint town = MakePoint(network.transform, "Town", new Vector3(500, 0, 0));
        RoadPoint port = MakePoint(network.transform, "Port", new Vector3(0, 0, 800));
        merged.connections = new[] { town };
        keeper.connections = new[] { port };
        GameObject island = new GameObject("Island");
        // Lonely's only other point is 2000 away, under another parent.
        RoadPoint lonely = MakePoint(island.transform, "Lonely", new Vector3(3000, 0, 0));
        MakePoint(island.transform, "Distant", new Vector3(5000, 0, 0));

        merged.ConnectToClosest();
        lonely.ConnectToClosest();

        // Merged is destroyed and its connection to town moves to keeper; keeper's list becomes
        // port then town, so the existing link stays first.
        Assert.True(merged == null);
        Assert.Equal(new[] { port, town }, keeper.connections);
        // Nothing is within range of lonely, so it is kept.
        Assert.True(lonely != null);
    }

    [Fact]
    public void CreateNewRoadAddsASiblingPointConnectedBackToThisOne()
    {
        GameObject network = new GameObject("Network");
        RoadPoint junction = MakePoint(network.transform, "Junction", new Vector3(5, 0, 5));
        RoadPoint town = MakePoint(network.transform, "Town", new Vector3(500, 0, 0));
        junction.connections = new[] { town };

        // CreateNewRoad is expected to add one point under the same parent as the junction.
        junction.CreateNewRoad();

        RoadPoint branch = network.GetComponentsInChildren<RoadPoint>().Single(p => p != junction && p != town);
        // The new point copies the junction's name and position and links back only to it, while
        // the junction's own list is left unchanged.
        Assert.Equal("Junction", branch.name);
        Assert.Equal(new Vector3(5, 0, 5), branch.transform.position);
        Assert.Equal(new[] { junction }, branch.connections);
        Assert.Equal(new[] { town }, junction.connections);
    }

    [Fact]
    public void CheckForGroundHitsOnlyTheMapLayer()
    {
        // Both boxes have their top face at y 0, but only the island is on the "Map" layer.
        MakeBox("Island", new Vector3(0, -1, 0), new Vector3(20, 2, 20)).layer = LayerMask.NameToLayer("Map");
        MakeBox("Raft", new Vector3(50, -1, 0), new Vector3(20, 2, 20));

        Assert.Equal(new Vector3(0, 0, 0), RaycastFunctions.CheckForGround(new Vector3(0, 40, 0)).point);
        // A miss returns a hit whose transform is null.
        Assert.Null(RaycastFunctions.CheckForGround(new Vector3(50, 40, 0)).transform);
    }

    // Load the world and its water data; water level.

    [Fact]
    public void WaterHeightFollowsTheOceanUntilATemporaryWaterOverridesIt()
    {
        // Starting a match creates MapSettings.instance, which the static water-height calls read.
        ProgramTests.StartAndEnterMatch();
        Assert.NotNull(MapSettings.instance);
        Make<OceanRenderer>().transform.position = new Vector3(0, 100, 0);
        Vector3 shore = new Vector3(10, 0, 10);
        // With no override, the height at a position follows the ocean at 100, while the
        // parameterless overload still reports 109.
        Assert.Equal(100f, MapSettings.GetCurrentWaterHeight(shore));
        Assert.Equal(109f, MapSettings.GetCurrentWaterHeight());

        GameObject flood = new GameObject("Flood");
        // The flood is kept inactive while it is positioned, so its override starts out at y 80
        // once the object is activated.
        flood.SetActive(false);
        flood.transform.position = new Vector3(0, 80, 0);
        flood.AddComponent<TempWaterHeight>();
        flood.SetActive(true);
        // A SetWaterHeight made while the override is active moves itself to the override's 80.
        SetWaterHeight buoy = Make<SetWaterHeight>();

        Assert.Equal(80f, MapSettings.GetCurrentWaterHeight(shore));
        Assert.Equal(80f, buoy.transform.position.y);

        // Deactivating the override object is enough to fall back to the ocean height and the 109
        // default.
        flood.SetActive(false);

        Assert.Equal(100f, MapSettings.GetCurrentWaterHeight(shore));
        Assert.Equal(109f, MapSettings.GetCurrentWaterHeight());
        // LeaveRun closes the match that StartAndEnterMatch opened, so later tests start from an
        // empty run.
        ProgramTests.LeaveRun();
    }

    [Fact]
    public void MapSettingsSetsItsHeightOnAwakeAndPutsTheDefaultBackWhenDestroyed()
    {
        Engine.BeginBuild();
        MapSettings map = Make<MapSettings>();
        // waterHeight is set inside the build window, so the value is already set when MapSettings
        // wakes.
        map.waterHeight = 60f;
        Engine.EndBuild();

        Assert.Equal(60f, MapSettings.GetCurrentWaterHeight(Vector3.zero));

        // DestroyImmediate removes the object at once, so the default and the cleared instance can
        // be checked without advancing a frame.
        Object.DestroyImmediate(map.gameObject);

        Assert.Equal(109f, MapSettings.GetCurrentWaterHeight());
        Assert.Null(MapSettings.instance);
    }

    [Fact]
    public void WaterSettingUploadsEachWaveAtTheSameIndexOfEveryArray()
    {
        ZenvaTro.WaterSetting setting = ScriptableObject.CreateInstance<ZenvaTro.WaterSetting>();
        // _amplitude and _steepness are written by reflection through SetField.
        ZenvaTro.WaterSetting.GerstnerWaveSetting swell = new ZenvaTro.WaterSetting.GerstnerWaveSetting { _direction = 90f, _phase = 1f, _wavelength = 40f };
        SetField(swell, "_amplitude", 2f);
        SetField(swell, "_steepness", 0.3f);
        // The chop wave leaves phase and steepness unset, so its slots in those arrays are
        // expected to be 0.
        ZenvaTro.WaterSetting.GerstnerWaveSetting chop = new ZenvaTro.WaterSetting.GerstnerWaveSetting { _direction = 0f, _wavelength = 5f };
        SetField(chop, "_amplitude", 0.5f);
        // The wave list is written by reflection as well; the two waves give index 0 and index 1
        // in every shader array.
        SetField(setting, "_waves", new[] { swell, chop });
        // A material with a null shader still holds the properties written to it, which is all
        // this test reads back.
        Material ocean = new Material((Shader)null);

        setting.ApplyShaderVariables(109f, ocean);

        Assert.Equal(new[] { 2f, 0.5f }, ShaderValue<float[]>(ocean, "m_properties", "_GerstnerAmplitudes", "floatArray"));
        Assert.Equal(new[] { 1f, 0f }, ShaderValue<float[]>(ocean, "m_properties", "_GerstnerPhases", "floatArray"));
        Assert.Equal(new[] { 40f, 5f }, ShaderValue<float[]>(ocean, "m_properties", "_GerstnerWavelengths", "floatArray"));
        Assert.Equal(new[] { 0.3f, 0f }, ShaderValue<float[]>(ocean, "m_properties", "_GerstnerSteepness", "floatArray"));
        Vector4[] directions = ShaderValue<Vector4[]>(ocean, "m_properties", "_GerstnerDirections", "vectorArray");
        // A direction in degrees becomes a unit vector on the xz plane, with 0 along +z and 90
        // along +x.
        Assert.True(Vector4.Distance(new Vector4(1, 0, 0, 0), directions[0]) < 1e-5f);
        Assert.True(Vector4.Distance(new Vector4(0, 0, 1, 0), directions[1]) < 1e-5f);
        // The first argument to ApplyShaderVariables is stored as _WaterSurfaceHeight.
        Assert.Equal(109f, ShaderValue<float>(ocean, "m_properties", "_WaterSurfaceHeight", "floatValue"));
    }

    [Fact]
    public void PdsoReverseTurnsThePropOverAroundItsColliderCentre()
    {
        PDSOReverse crate = Make<PDSOReverse>();
        BoxCollider box = crate.gameObject.AddComponent<BoxCollider>();
        // The collider centre is one unit above the pivot, so at the start it sits at world (0, 1,
        // 0).
        box.center = new Vector3(0, 1, 0);
        box.size = new Vector3(1, 2, 1);
        // Stop is called through a PDSO reference.
        PDSO prop = crate;

        prop.Stop();
        Frames(2);

        // Two frames later the prop is upside down, yet its collider centre is still at (0, 1, 0),
        // so it turned about that centre and not about its pivot.
        Assert.True(Vector3.Angle(Vector3.down, crate.transform.up) < 0.01f);
        Assert.True(Vector3.Distance(new Vector3(0, 1, 0), box.bounds.center) < 1e-4f);
    }

    [Fact]
    public void PdsoRootDropsItsRigidbodyAndSinksByPartOfItsHeight()
    {
        // The seed fixes the random sink depth so the y range below holds on every run.
        Random.InitState(3);
        PDSORoot stump = Make<PDSORoot>();
        stump.rootHeight = 0.4f;
        stump.gameObject.AddComponent<Rigidbody>().isKinematic = true;
        MakeBox("Trunk", Vector3.zero, new Vector3(1, 2, 1), stump.transform);

        stump.Stop();
        Frames(2);
        // After two frames the rigidbody is still there; it goes only in a later frame, so the
        // removal is deferred.
        Assert.True(stump.GetComponent<Rigidbody>() != null);
        Frames(2);

        Assert.True(stump.GetComponent<Rigidbody>() == null);
        // With rootHeight 0.4 and a 2-tall trunk, the stump is expected to end between 0.4 and 0.8
        // below its start.
        Assert.InRange(stump.transform.position.y, -0.8f, -0.4f);
    }

    [Fact]
    public void PdsoLookUpTorquesATiltedPropBackUpright()
    {
        PDSOLookUp barrel = Make<PDSOLookUp>();
        barrel.force = 0.01f;
        Rigidbody body = barrel.gameObject.AddComponent<Rigidbody>();
        // Gravity is off, so only the component's torque acts on the body.
        body.useGravity = false;
        barrel.gameObject.AddComponent<BoxCollider>();
        // The tilt is 30 degrees about z.
        barrel.transform.rotation = Quaternion.Euler(0, 0, 30);

        Frames(5);

        // The spin about z is negative, back toward upright, and the small force leaves the barrel
        // between 25 and 29.9 degrees after five frames.
        Assert.True(body.angularVelocity.z < 0f);
        Assert.InRange(Vector3.Angle(Vector3.up, barrel.transform.up), 25f, 29.9f);
    }

    [Fact]
    public void AddRandomPositionKeepsAPropOnlyWhenThePhysicsPlacerAllowsIt()
    {
        Random.InitState(5);
        // The placer's allowHousePhysicsSpawn flag decides whether a prop that wakes after it
        // survives its first frame.
        PhysicsPlacer placer = Make<PhysicsPlacer>();
        placer.allowHousePhysicsSpawn = false;
        AddRandomPosition chair = Make<AddRandomPosition>();
        Frames(1);
        // With spawning disallowed, the chair destroys itself during its first frame.
        Assert.True(chair == null);

        placer.allowHousePhysicsSpawn = true;
        AddRandomPosition table = Make<AddRandomPosition>();
        table.transform.position = new Vector3(10, 0, 10);
        Frames(1);

        Assert.True(table != null);
        // An allowed prop is moved exactly 2 units from where it was placed, in a direction that
        // depends on the seed.
        Assert.Equal(2f, Vector3.Distance(new Vector3(10, 0, 10), table.transform.position), 3);
    }

    [Fact]
    public void PointsIntoRoadFitsEachRoadsMarkersToItsChildsPoints()
    {
        Engine.BeginBuild();
        PointsIntoRoad builder = Make<PointsIntoRoad>();
        ERModularRoad longRoad = Make<ERModularRoad>();
        ERModularRoad shortRoad = Make<ERModularRoad>();
        // The long road starts with five markers and the short road with two, so both trimming and
        // growing are covered.
        for (int i = 0; i < 5; i++)
        {
            longRoad.road.AddMarker(Vector3.zero);
        }
        shortRoad.road.AddMarker(Vector3.zero);
        shortRoad.road.AddMarker(Vector3.zero);
        builder.modularRoad = new[] { longRoad, shortRoad };
        Vector3[][] chains =
        {
            new[] { new Vector3(0, 0, 0), new Vector3(10, 0, 0), new Vector3(20, 0, 5) },
            new[] { new Vector3(0, 0, 50), new Vector3(0, 0, 60), new Vector3(0, 0, 70), new Vector3(5, 0, 80) },
        };
        // Each chain becomes a "Points" child of the builder holding one child per point; the
        // first chain goes with the first road, the second with the second.
        foreach (Vector3[] chain in chains)
        {
            GameObject holder = new GameObject("Points");
            holder.transform.SetParent(builder.transform);
            foreach (Vector3 point in chain)
            {
                GameObject marker = new GameObject("Point");
                marker.transform.SetParent(holder.transform);
                marker.transform.position = point;
            }
        }
        Engine.EndBuild();

        Frames(1);

        // The markers are read back by reflection; five markers cut to three and two grown to four
        // must match the chains exactly.
        Assert.Equal(chains[0], GetField<List<Vector3>>(longRoad.road, "m_markers"));
        Assert.Equal(chains[1], GetField<List<Vector3>>(shortRoad.road, "m_markers"));
    }

    // Stream world chunks by player distance, streaming profiles.

    [Fact]
    public void ChunkingSystemHidesEveryChunkOnAwakeAndMapsPositionsToChunks()
    {
        Engine.BeginBuild();
        ChunkingSystem system = Make<ChunkingSystem>();
        // SetupChunks must run before SetChunk, since SetChunk fills the grid it creates; the test
        // fills a 16 × 16 grid.
        system.SetupChunks();
        for (int x = 0; x < 16; x++)
        {
            for (int y = 0; y < 16; y++)
            {
                system.SetChunk(x, y, new ChunkingSystem.Chunk(new GameObject("Chunk").transform));
            }
        }
        Terrain tile = MakeTerrain("Terrain_0_5", Vector3.zero, new Vector3(256, 100, 256), 0.2f);
        // Chunk is copied out, changed and written back with SetChunk, so the Terrain change must
        // be stored again to take effect.
        ChunkingSystem.Chunk chunk = system.GetChunk(0, 10);
        chunk.Terrain = tile.transform;
        system.SetChunk(0, 10, chunk);
        Engine.EndBuild();

        // When the system wakes, it hides every chunk parent and any terrain a chunk holds.
        Assert.All(system.SerializedChunks, c => Assert.False(c.ChunkParent.gameObject.activeSelf));
        Assert.False(tile.gameObject.activeSelf);
        // Height is ignored: y 40 still maps to (0, 10).
        Assert.Equal(new Vector2Int(0, 10), system.GetChunkIDFromWorldPos(new Vector3(-1000, 40, 300)));
        Assert.Equal(new Vector2Int(8, 7), system.GetChunkIDFromWorldPos(new Vector3(0, 0, -1)));
        // A position far outside the grid is clamped to the nearest edge cell, (15, 0).
        Assert.Equal(new Vector2Int(15, 0), system.GetChunkIDFromWorldPos(new Vector3(5000, 0, -5000)));
    }

    [Fact]
    public void ChunkChildrenMovesEachChildUnderTheNearestTerrain()
    {
        Terrain west = MakeTerrain("Terrain_0_0", Vector3.zero, new Vector3(256, 100, 256), 0.2f);
        Terrain east = MakeTerrain("Terrain_1_0", new Vector3(256, 0, 0), new Vector3(256, 100, 256), 0.2f);
        ChunkChildren chunker = Make<ChunkChildren>();
        // The hut at x 240 lies over the west tile (0 to 256) and the barn at x 270 over the east
        // tile.
        GameObject hut = MakeChild(chunker.transform, "Hut", new Vector3(240, 0, 100));
        GameObject barn = MakeChild(chunker.transform, "Barn", new Vector3(270, 0, 100));
        GameObject satellite = MakeChild(chunker.transform, "Satellite", new Vector3(0, 200000, 0));

        Frames(1);

        // Each child moves under the tile it is over, not under the tile's "Objects" child.
        Assert.Same(west.transform, hut.transform.parent);
        Assert.Same(east.transform, barn.transform.parent);
        // The satellite 200000 up is taken out of the chunker but given no tile, so it ends at the
        // scene root, and the chunker is left empty.
        Assert.Null(satellite.transform.parent);
        Assert.Equal(0, chunker.transform.childCount);
    }

    [Fact]
    public void ColliderSceneRegistersWithTheTaggedManagerAndWorldMover()
    {
        GameObject managerObject = new GameObject("Collider Streamer Manager");
        // The manager and the mover are found by their tags, so each object carries the tag
        // constant its class declares.
        managerObject.tag = ColliderStreamerManager.COLLIDERSTREAMERMANAGERTAG;
        ColliderStreamerManager manager = managerObject.AddComponent<ColliderStreamerManager>();
        GameObject moverObject = new GameObject("World Mover");
        moverObject.tag = WorldMover.WORLDMOVERTAG;
        WorldMover mover = moverObject.AddComponent<WorldMover>();
        ColliderScene scene = Make<ColliderScene>();

        Frames(1);

        // The scene registers itself with both in its first frame; the lists are read back by
        // reflection.
        Assert.Equal(new MonoBehaviour[] { scene }, GetField<List<MonoBehaviour>>(manager, "m_colliderScenes"));
        Assert.Equal(new[] { scene.transform }, GetField<List<Transform>>(mover, "m_objectsToMove"));
    }

    [Fact]
    public void AddAllMeshesToImpostorHandsItEveryChildMeshRenderer()
    {
        AmplifyImpostor impostor = Make<AmplifyImpostor>();
        MeshRenderer roof = MakeChild(impostor.transform, "Roof", Vector3.zero).AddComponent<MeshRenderer>();
        // Walls is a grandchild under roof, so the search has to reach nested renderers.
        MeshRenderer walls = MakeChild(roof.transform, "Walls", Vector3.zero).AddComponent<MeshRenderer>();
        impostor.gameObject.AddComponent<AddAllMeshesToImpostor>();

        Frames(1);

        // The impostor's Renderers end up as roof then walls, in hierarchy order.
        Assert.Equal(new Renderer[] { roof, walls }, impostor.Renderers);
    }

    [Fact]
    public void PlayerStreamDataMirrorsTheTerrainStreamersGridPosition()
    {
        // The streamer only gets this name and a grid position; nothing else links it to the data
        // component.
        Streamer streamer = Make<Streamer>("Terrain_LOD0_Streamer");
        PlayerStreamData data = Make<PlayerStreamData>();
        streamer.PositionX = 3;
        streamer.PositionY = 1;
        streamer.PositionZ = 7;

        Frames(1);

        // After one frame the data holds the streamer's three grid coordinates.
        Assert.Equal(new[] { 3, 1, 7 }, new[] { data.PositionX, data.PositionY, data.PositionZ });
    }

    [Fact]
    public void SkydivingStreamTweakerSwitchesProfilesAndRestoresTheCachedOne()
    {
        Engine.BeginBuild();
        SkydivingStreamTweaker tweaker = Make<SkydivingStreamTweaker>();
        Streamer props = Make<Streamer>("Props");
        Streamer terrain = Make<Streamer>("Terrain");
        Streamer buildings = Make<Streamer>("Buildings");
        buildings.maxParallelSceneLoading = 2;
        buildings.sceneLoadWaitFrames = 5;
        // Each streamer goes into one of the tweaker's three private lists, reached by reflection.
        GetField<List<Streamer>>(tweaker, "m_streamersToDisableWhenSkydiving").Add(props);
        GetField<List<Streamer>>(tweaker, "m_streamersToRemoveMinLoadingRangeWhenSkydiving").Add(terrain);
        GetField<List<Streamer>>(tweaker, "m_streamersToTweakWhenSkydiving").Add(buildings);
        Engine.EndBuild();

        // Skydiving disables the streamers in the first list and turns off the minimum loading
        // range for the second list; the third list is set to 8 parallel loads with 1 wait frame.
        tweaker.DoTweakSkydivingStreams();

        Assert.False(props.enabled);
        Assert.False(terrain.useLoadingRangeMin);
        Assert.Equal(8, buildings.maxParallelSceneLoading);
        Assert.Equal(1, buildings.sceneLoadWaitFrames);

        // Going back to grounded restores the values the streamer had before the tweak, 2 and 5,
        // so they must have been cached when the tweak was applied.
        tweaker.DoTweakGroundedStreams();

        Assert.True(props.enabled);
        Assert.True(terrain.useLoadingRangeMin);
        Assert.Equal(2, buildings.maxParallelSceneLoading);
        Assert.Equal(5, buildings.sceneLoadWaitFrames);
    }

    // Place and ground level objects in the editor, haze contexts.

    [Fact]
    public void CompoundPlacerSnapsChildrenAboveTheGroundThenTiltsThemToTheSlope()
    {
        GameObject hill = MakeBox("Hill", Vector3.zero, new Vector3(100, 2, 100));
        // The hill is 2 thick and tilted 20 degrees about z; straight above its centre the top
        // face is 1 / cos(20°) ≈ 1.064 up.
        hill.transform.rotation = Quaternion.Euler(0, 0, 20);
        CompoundPlacer compound = Make<CompoundPlacer>();
        compound.mapMask = 1 << hill.layer;
        GameObject tent = MakeChild(compound.transform, "Tent", new Vector3(0, 10, 5));
        // The flag at x 500 is beyond the hill's 50-unit half width, so no ground lies under it.
        GameObject flag = MakeChild(compound.transform, "Flag", new Vector3(500, 10, 0));

        // Go is expected to set the tent 0.2 above the surface (≈ 1.264) and leave its rotation
        // untouched at first.
        compound.Go();

        float surface = 1f / Mathf.Cos(20f * Mathf.Deg2Rad);
        Assert.Equal(surface + 0.2f, tent.transform.position.y, 3);
        Assert.Equal(Quaternion.identity, tent.transform.rotation);

        // The tilt is applied in later frames, matching the tent's up axis to the hill's up while
        // keeping its height.
        Frames(2);

        Assert.Equal(surface + 0.2f, tent.transform.position.y, 3);
        Assert.True(Vector3.Angle(hill.transform.up, tent.transform.up) < 0.01f);
        // The flag finds no ground and keeps its position.
        Assert.Equal(new Vector3(500, 10, 0), flag.transform.position);
    }

    [Fact]
    public void ContextSwitcherCyclesTheHazeContextsOnTheCKey()
    {
        DS_HazeView view = Make<DS_HazeView>();
        ContextSwitcher switcher = view.gameObject.AddComponent<ContextSwitcher>();
        DS_HazeContextAsset day = ScriptableObject.CreateInstance<DS_HazeContextAsset>();
        DS_HazeContextAsset dusk = ScriptableObject.CreateInstance<DS_HazeContextAsset>();
        switcher.contexts.Add(day);
        switcher.contexts.Add(dusk);
        // One frame lets the view and the switcher start before any key is pressed.
        Frames(1);

        // A full press: key down, one frame, key up, one frame, so each call counts as exactly one
        // press.
        void PressC()
        {
            Program.Execute("key C down");
            Frames(1);
            Program.Execute("key C up");
            Frames(1);
        }

        // The first press moves from the first context to the second and turns on
        // OverrideContextAsset.
        PressC();
        Assert.Same(dusk, view.ContextAsset);
        Assert.True(view.OverrideContextAsset);

        // A second press wraps past the end of the two-item list back to the first context.
        PressC();
        Assert.Same(day, view.ContextAsset);
    }

    // Icons and impostor views; the impostor package's TGA encoder and triangulator.

    [Fact]
    public void ThrowableIconGeneratorPhotographsEveryParrotOneAtATime()
    {
        // UseDataFolder points the data path at the test's data folder; the icons are written
        // under it.
        string data = UseDataFolder();
        EquipableDatabase database = ScriptableObject.CreateInstance<EquipableDatabase>();
        DatabaseEntry parrot = Make<DatabaseEntry>("Parrot");
        parrot.itemID = "parrot_red";
        DatabaseEntry macaw = Make<DatabaseEntry>("Macaw");
        macaw.itemID = "parrot_blue";
        database.Parrots = new[] { parrot, macaw };
        // The generator loads its database as the "EquipableDatabase" resource, which this
        // registers.
        Resources.Register("EquipableDatabase", database);
        Engine.BeginBuild();
        ThrowableIconGenerator generator = Make<ThrowableIconGenerator>();
        generator.cam = new GameObject("Camera").AddComponent<Camera>();
        Engine.EndBuild();

        // Four frames are enough to photograph both parrots.
        Frames(4);

        string folder = Path.Combine(data, "5 Textures", "GeneratedParrotIcons");
        // Each icon is a 256-wide PNG named after the entry's itemID.
        Assert.Equal(256, PngWidth(Path.Combine(folder, "parrot_red.png")));
        Assert.Equal(256, PngWidth(Path.Combine(folder, "parrot_blue.png")));
        // Exactly the two original entries remain afterwards, so each parrot is photographed
        // without leaving a copy behind; Macaw is sorted last to fix the order.
        Assert.Equal(new[] { parrot, macaw }, Object.FindObjectsOfType<DatabaseEntry>().OrderBy(e => e.name == "Macaw"));
    }

    [Fact]
    public void TallWorkExporterWritesAColourAndADepthViewForEverySide()
    {
        string colourFolder = Path.Combine(UseDataFolder(), "5 Textures", "TallWork");
        // The Depth folder is created beforehand because the exporter writes into it.
        Directory.CreateDirectory(Path.Combine(colourFolder, "Depth"));
        Engine.BeginBuild();
        TallWorkExporter exporter = Make<TallWorkExporter>();
        // With four sides the view turns 90 degrees per side.
        exporter.sides = 4;
        MakeChild(exporter.transform, "Camera", Vector3.zero).AddComponent<Camera>();

        exporter.Export();

        Engine.EndBuild();
        // There is one colour image per side, 128 wide, and each depth image is half that width at
        // 64.
        Assert.Equal(4, Directory.GetFiles(colourFolder, "TallworkLOD*.png").Length);
        Assert.Equal(128, PngWidth(Path.Combine(colourFolder, "TallworkLOD3.png")));
        Assert.Equal(64, PngWidth(Path.Combine(colourFolder, "Depth", "TallworkLODDepth3.png")));
        // The exporter is left turned to the last side, 3 × 90 = 270 degrees, and deactivated.
        Assert.Equal(270f, exporter.transform.localEulerAngles.y, 3);
        Assert.False(exporter.gameObject.activeSelf);
    }

    [Fact]
    public void EncodeToTgaRunsNeverCrossARowAndRawPacketsCarryTheirPixelsBlueFirst()
    {
        Camera camera = Make<Camera>();
        RenderTexture target = new RenderTexture(4, 2, 0);
        camera.targetTexture = target;
        // The render texture is made active so that ReadPixels copies from it.
        RenderTexture.active = target;

        // Fills the whole 4 × 2 texture with red, then overwrites only pixel (0, 0) with white.
        // Rows are encoded from row 0, so the first row is white, red, red, red and the second is
        // four reds.
        Texture2D Paint(TextureFormat format)
        {
            Texture2D texture = new Texture2D(4, 2, format, false);
            camera.backgroundColor = Color.red;
            camera.Render();
            texture.ReadPixels(new Rect(0, 0, 4, 2), 0, 0);
            camera.backgroundColor = Color.white;
            camera.Render();
            texture.ReadPixels(new Rect(0, 0, 1, 1), 0, 0);
            return texture;
        }

        byte[] rle = Paint(TextureFormat.RGBA32).EncodeToTGA();
        // In the TGA header, byte 2 is the image type (10 is run-length true colour), bytes 12 and
        // 14 hold the low bytes of width and height, and byte 16 is the bits per pixel.
        Assert.Equal(10, rle[2]);
        Assert.Equal(4, rle[12]);
        Assert.Equal(2, rle[14]);
        Assert.Equal(32, rle[16]);
        byte[] red = { 0, 0, 255, 255 };
        byte[] white = { 255, 255, 255, 255 };
        // The packet header byte 0x01 starts a raw packet of 2 pixels (count minus one); 0x81 is a
        // run of 2 and 0x83 a run of 4. The row-0 tail of two reds and the four reds of row 1 stay
        // separate runs instead of one run of 6. Each pixel is stored as blue, green, red, alpha.
        byte[] packets = new byte[] { 0x01 }.Concat(white).Concat(red)
            .Concat(new byte[] { 0x81 }).Concat(red)
            .Concat(new byte[] { 0x83 }).Concat(red).ToArray();
        Assert.Equal(packets, rle.Skip(18).Take(packets.Length));
        // After the pixel data come 8 bytes of extension and developer offsets and then the
        // 18-byte signature, and the signature starts with 'T'.
        Assert.Equal(18 + packets.Length + 8 + 18, rle.Length);
        Assert.Equal((byte)'T', rle[18 + packets.Length + 8]);

        // A float texture encoded without compression gives image type 2 and 24 bits, so alpha is
        // dropped.
        byte[] raw = Paint(TextureFormat.RGBAFloat).EncodeToTGA(Texture2DEx.Compression.None);
        Assert.Equal(2, raw[2]);
        Assert.Equal(24, raw[16]);
        // 8 pixels × 3 bytes of data sit between the 18-byte header and the same 26-byte footer.
        Assert.Equal(18 + 8 * 3 + 8 + 18, raw.Length);
        // The first two pixels are white, then red as blue, green, red = 0, 0, 255.
        Assert.Equal(new byte[] { 255, 255, 255, 0, 0, 255 }, raw.Skip(18).Take(6));
    }

    [Fact]
    public void TriangulatorClipsEarsWithoutCuttingAcrossAReflexCorner()
    {
        // The L shape is given counter-clockwise and has its reflex corner at (1, 1); the square
        // is given clockwise.
        Vector2[] lShape = { new Vector2(0, 0), new Vector2(2, 0), new Vector2(2, 1), new Vector2(1, 1), new Vector2(1, 2), new Vector2(0, 2) };
        Vector2[] square = { new Vector2(0, 0), new Vector2(0, 1), new Vector2(1, 1), new Vector2(1, 0) };

        // Gives the signed area of each output triangle: the 2D cross product of (b − a) and (c −
        // a), halved. Clockwise triangles come out negative.
        float[] Areas(Vector2[] points, int[] indices)
        {
            return Enumerable.Range(0, indices.Length / 3).Select(t =>
            {
                Vector2 a = points[indices[t * 3]];
                Vector2 b = points[indices[t * 3 + 1]];
                Vector2 c = points[indices[t * 3 + 2]];
                return ((b.x - a.x) * (c.y - a.y) - (b.y - a.y) * (c.x - a.x)) * 0.5f;
            }).ToArray();
        }

        // Both inputs produce negative triangles, so the output winding does not depend on the
        // input order.
        float[] lAreas = Areas(lShape, new Triangulator(lShape).Triangulate());
        float[] squareAreas = Areas(square, new Triangulator(square).Triangulate());

        Assert.Equal(4, lAreas.Length);
        // Every one of the four L triangles must be negative; a triangle cut across the reflex
        // corner would lie outside the shape and show up with the other sign. The sum −3 matches
        // the L's area of 3.
        Assert.All(lAreas, a => Assert.True(a < 0f));
        Assert.Equal(-3f, lAreas.Sum(), 4);
        Assert.Equal(2, squareAreas.Length);
        // A unit square gives two triangles whose areas sum to −1.
        Assert.Equal(-1f, squareAreas.Sum(), 4);
    }

    // Stream the world around the viewer: chunk grids, far LODs and the streamers.

    [Fact]
    public void StreamingShowsTheChunksAroundTheViewerAndTheFarLodsElsewhere()
    {
        ProgramTests.StartAndEnterMatch();
        // The viewer starts in the (-640, -640) quarter of the map.
        Player.localPlayer.MovePlayer(new Vector3(-640f, 50f, -640f));
        GameObject near = Chunk("House", new Vector3(-400f, 0f, -700f), ChunkObject.ChunkType.Prop);
        GameObject far = Chunk("Far House", new Vector3(600f, 0f, 600f), ChunkObject.ChunkType.Mid);
        // Far LOD uses ActiveWhenPlayerFar, so it is shown exactly when the viewer is away from
        // it.
        GameObject farLod = Chunk("Far LOD", new Vector3(600f, 0f, 600f), ChunkObject.ChunkType.World, ChunkObject.ChunkingBehaviour.ActiveWhenPlayerFar);
        GameObject terrain = Chunk("Terrain", new Vector3(-768f, 0f, -768f), ChunkObject.ChunkType.World, terrain: true);

        // One wait lets the streaming switch the chunks on and off.
        Program.Execute("wait 1");

        Assert.True(near.activeSelf && terrain.activeSelf && farLod.activeSelf);
        Assert.False(far.activeSelf);

        // Moving to the opposite quarter reverses every state: the near chunks and terrain hide,
        // the far house shows, and the far LOD hides.
        Player.localPlayer.MovePlayer(new Vector3(640f, 50f, 640f));
        Program.Execute("wait 1");

        Assert.False(near.activeSelf || terrain.activeSelf || farLod.activeSelf);
        Assert.True(far.activeSelf);
        ProgramTests.LeaveRun();
    }

    [Fact]
    public void ChunkerKeepsItsBlockOnTheMapAndReloadsItAfterAReset()
    {
        SoltanixStreaming streaming = Make<SoltanixStreaming>("Streaming");
        SoltanixChunker grid = streaming.propChunks;
        // The expected neighbour counts are 4 at corner (0, 0) and 6 at (3, 7), and cells (7, 7)
        // and (12, 9) give the same list.
        Assert.Equal(4, grid.GetAdjecentChunks(new Vector2Int(0, 0)).Count);
        Assert.Equal(6, grid.GetAdjecentChunks(new Vector2Int(3, 7)).Count);
        Assert.Equal(grid.GetAdjecentChunks(new Vector2Int(7, 7)), grid.GetAdjecentChunks(new Vector2Int(12, 9)));
        Camera camera = Make<Camera>("Player Camera");
        camera.transform.position = new Vector3(-640f, 50f, -640f);
        // The stream follows the camera it is given here.
        streaming.SetNewCamera(camera.transform);
        // The chunk at x 1500 lies off the map.
        GameObject offMap = Chunk("Off The Map", new Vector3(1500f, 0f, 0f), ChunkObject.ChunkType.Prop);
        GameObject house = Chunk("House", new Vector3(-640f, 0f, -640f), ChunkObject.ChunkType.Prop);
        Frames(1);

        // ResetStream hides the loaded house straight away; a chunk object created after the reset
        // is picked up on the next frame.
        streaming.ResetStream();
        Assert.False(house.activeSelf);
        GameObject late = Chunk("Late House", new Vector3(-600f, 0f, -600f), ChunkObject.ChunkType.Prop);
        Frames(1);

        Assert.True(house.activeSelf && late.activeSelf && offMap.activeSelf);
        // The off-map object is shown but belongs to no grid piece.
        Assert.DoesNotContain(grid.chunks.Cast<SoltanixChunkPiece>(), p => p.chunkObjects.Contains(offMap.GetComponent<ChunkObject>()));
    }

    [Fact]
    public void LoadingTheAreaSceneResetsTheStreamOnceItIsIn()
    {
        SoltanixStreaming streaming = Make<SoltanixStreaming>("Streaming");
        Camera camera = Make<Camera>("Player Camera");
        camera.transform.position = new Vector3(-640f, 50f, -640f);
        streaming.SetNewCamera(camera.transform);
        GameObject house = Chunk("House", new Vector3(-640f, 0f, -640f), ChunkObject.ChunkType.Prop);
        Frames(1);
        // The house is hidden by hand so that only a stream reset can bring it back.
        house.SetActive(false);
        // Registers two build scenes and a factory that creates "Scene N" for a loaded index.
        UnityEngine.SceneManagement.SceneManager.SetBuildScenes(new[] { "Match", "Area" }, index => new GameObject("Scene " + index));

        // Go is expected to load build scene 1 and then reset the stream, which re-shows the house
        // within ten frames.
        Make<LoadMainWorldSubScenesAsync>("Sub Scenes").Go();
        Frames(10);

        Assert.NotNull(GameObject.Find("Scene 1"));
        Assert.True(house.activeSelf);
    }

    [Fact]
    public void TallWorkShowsTheViewBakedNearestTheCamerasAngle()
    {
        ProgramTests.StartAndEnterMatch();
        Camera camera = Player.localPlayer.m_playerCamera.GetComponent<Camera>();
        GameObject tower = new GameObject("Tower LOD");
        MakeChild(tower.transform, "Billboard", Vector3.zero).AddComponent<MeshRenderer>().sharedMaterial = new Material((Shader)null);
        TallWorkLOD lod = tower.AddComponent<TallWorkLOD>();
        // Four baked views with matching depth views, named by index so the chosen one can be read
        // back.
        lod.LODs = Enumerable.Range(0, 4).Select(i => new Texture2D(2, 2) { name = "View " + i }).ToArray();
        lod.DepthLODs = Enumerable.Range(0, 4).Select(i => new Texture2D(2, 2) { name = "Depth " + i }).ToArray();
        // The tower sits 100 along −x and 10 along +z from the player's camera.
        lod.transform.position = camera.transform.position + new Vector3(-100f, 0f, 10f);

        Frames(1);

        Material material = lod.GetComponentInChildren<MeshRenderer>().material;
        // From that angle view 3 and depth 3 are chosen, and the tower is turned to 270 degrees.
        Assert.Equal("View 3", ShaderValue<Texture>(material, "m_properties", "_MainTex", "textureValue").name);
        Assert.Equal("Depth 3", ShaderValue<Texture>(material, "m_properties", "_DepthTex", "textureValue").name);
        Assert.Equal(270f, lod.transform.eulerAngles.y, 3);
        ProgramTests.LeaveRun();
    }

    [Fact]
    public void StreamersFollowTheLockedPlayerWhoIsFreedWhenLoadingIsDone()
    {
        AssignAllStreamers assign = Make<AssignAllStreamers>("Streamers");
        assign.m_streamers.Add(Make<Streamer>("Terrain Streamer"));
        assign.m_streamers.Add(Make<Streamer>("Prop Streamer"));
        Player player = MakePlayer(Vector3.zero);
        Gravity gravity = player.gameObject.AddComponent<Gravity>();

        // Locking points every listed streamer at the player's hip, makes the torso kinematic and
        // disables gravity.
        player.LockPlayer();

        Assert.All(assign.m_streamers, s => Assert.Same(player.m_hip.transform, s.player));
        Assert.True(player.Torso.GetComponent<Rigidbody>().isKinematic);
        Assert.False(gravity.enabled);

        // DoneLoading reverses both: the torso becomes dynamic again and gravity is switched back
        // on.
        assign.DoneLoading();

        Assert.False(player.Torso.GetComponent<Rigidbody>().isKinematic);
        Assert.True(gravity.enabled);
    }

    // The ring: its shrinking, the wall, damage outside it and its visuals.

    [Fact]
    public void RingMovesTheBlueCircleOntoTheWhiteOneOverTheStagesTime()
    {
        // The recorded one-shot sounds are cleared so only this test's ring sounds are counted.
        RuntimeManager.PlayedOneShots.Clear();
        TheRing ring = MakeRing(out List<string> deaths);

        Frames(1);

        // At stage 0 the blue circle has the first ring size, 1000.
        Assert.Equal(1000f, ring.blueRing.localScale.x);
        // SyncRing places the white target for stage 1: at x 200, scaled to 400 on x and z and 1
        // on y.
        ring.SyncRing(1, new Vector3(200f, 0f, 0f), 400f);
        Frames(1);
        Assert.Equal(new Vector3(200f, 0f, 0f), ring.whiteRing.position);
        Assert.Equal(new Vector3(400f, 1f, 400f), ring.whiteRing.localScale);
        Assert.Equal(1, ring.currentRingID);

        ring.StartMoving();
        // StartMoving is called twice, but only one move sound per stage is expected below.
        ring.StartMoving();
        Frames(150);

        // 150 frames in, the blue circle is half way: x goes 0 → 200 so 100, and size goes 1000 →
        // 400 so 700.
        Assert.Equal(100f, ring.currentBluePosition.x, 2);
        Assert.Equal(700f, ring.blueRing.localScale.x, 2);
        // Syncing the time to 4.48 and running one frame puts it three quarters along, at x 150.
        ring.SyncTime(4.48f);
        Frames(1);
        Assert.Equal(150f, ring.currentBluePosition.x, 2);
        Frames(80);
        Assert.Equal(new Vector3(200f, 0f, 0f), ring.blueRing.position);
        // Later it ends exactly on the white circle at (200, 0, 0) with size 400.
        Assert.Equal(400f, ring.currentBlueSize);

        ring.SyncRing(2, new Vector3(250f, 0f, 50f), 100f);
        ring.StartMoving();
        Frames(101);

        Assert.Equal(new Vector3(250f, 0f, 50f), ring.currentBluePosition);
        // Two stages give two move sounds, despite the double StartMoving.
        Assert.Equal(new[] { "event:/Ring/Move", "event:/Ring/Move" }, RuntimeManager.PlayedOneShots.Select(o => o.Path));
        Assert.Empty(deaths);
    }

    [Fact]
    public void OnlyALiveLocalPlayerOutsideTheBlueCircleDiesToTheRing()
    {
        TheRing ring = MakeRing(out List<string> deaths);
        Player player = MakePlayer(new Vector3(0f, 0f, 990f));
        // A second, non-local player stands far outside, and it is expected to cause no ring
        // death.
        MakePlayer(new Vector3(5000f, 0f, 0f), false);
        Frames(1);

        // At z 990 the local player is inside a blue circle of size 1000.
        ring.KillPlayersOutside();
        Assert.Empty(deaths);

        player.transform.position = new Vector3(0f, 500f, 1001f);
        player.m_playerDeath.dead = true;
        // At z 1001 the player is outside, but a dead player is not killed again.
        ring.KillPlayersOutside();
        Assert.Empty(deaths);

        player.m_playerDeath.dead = false;
        // Alive and outside, the player is reported once; the y of 500 does not save them.
        ring.KillPlayersOutside();
        Assert.Equal(new[] { "ring death" }, deaths);
    }

    [Fact]
    public void RingWallRaisesItsFirstRingAndClosingItKillsThoseOutsideLater()
    {
        TheRing ring = MakeRing(out List<string> deaths);
        Player player = MakePlayer(new Vector3(0f, 0f, 1200f));
        // The ground is on the "Terrain" layer with its top face at y 20.
        MakeBox("Ground", new Vector3(0f, 10f, 0f), new Vector3(2000f, 20f, 2000f)).layer = LayerMask.NameToLayer("Terrain");
        Transform pillars = new GameObject("Pillars").transform;
        GameObject prefab = new GameObject("Pillar Base");
        // The prefab stays inactive while it is wired, so RingPillar wakes with pillar,
        // pillarParent and anims already set.
        prefab.SetActive(false);
        GameObject pillar = MakeChild(prefab.transform, "Pillar", new Vector3(0f, 0f, 500f));
        pillar.AddComponent<FollowTransform>();
        pillar.AddComponent<GroundMover>();
        GameObject cube = MakeBox("Cube", new Vector3(0f, 0f, 500f), new Vector3(4f, 40f, 4f), pillar.transform);
        MakeChild(pillar.transform, "Ground Probe", new Vector3(0f, 0f, 500f)).AddComponent<Raycast>();
        GameObject anims = MakeChild(prefab.transform, "Anims", Vector3.zero);
        anims.SetActive(false);
        RingPillar basePillar = prefab.AddComponent<RingPillar>();
        basePillar.pillar = pillar.transform;
        basePillar.pillarParent = pillars;
        basePillar.anims = anims;
        prefab.SetActive(true);
        GameObject wall = new GameObject("Ring Wall");
        // The wall stays inactive until its pillar base and lava are set.
        wall.SetActive(false);
        RingEffect effect = wall.AddComponent<RingEffect>();
        effect.pillarBase = prefab;
        effect.lava = new GameObject("Lava");
        wall.SetActive(true);

        Frames(50);

        RingPillar[] all = Object.FindObjectsOfType<RingPillar>();
        // The wall is expected to raise 75 pillars, all parented under Pillars; 40 are active.
        Assert.Equal(75, all.Length);
        Assert.Equal(40, all.Count(p => p.isActive));
        Assert.Equal(75, pillars.childCount);
        Assert.InRange(cube.transform.position.y, 0.001f, 1f);
        // Each inactive pillar is parked above y 4000.
        Assert.All(all.Where(p => !p.isActive), p => Assert.True(p.pillar.position.y > 4000f));

        ring.isPlayingMoveSound = true;
        // CloseGates(1) starts closing the wall; the time scale and fixed step are raised so it
        // finishes within a few dozen frames.
        effect.CloseGates(1);
        Time.timeScale = 25f;
        Time.fixedDeltaTime = 0.5f;
        try
        {
            Frames(21);
            // Closing clears the ring's move-sound flag and shows the animations.
            Assert.False(ring.isPlayingMoveSound);
            Assert.True(anims.activeSelf);
            Frames(30);
            // Once closed, the cube is on layer 12 and the ground probe's Raycast is disabled,
            // still with no death.
            Assert.Equal(12, cube.layer);
            Assert.False(pillar.GetComponentInChildren<Raycast>().enabled);
            Assert.Empty(deaths);
            Frames(50);
            // The player at z 1200 dies only after a further delay.
            Assert.Equal(new[] { "ring death" }, deaths);
        }
        finally
        {
            // Time.timeScale and fixedDeltaTime are static, so they are put back even when an
            // assert fails, or later tests would run fast.
            Time.timeScale = 1f;
            Time.fixedDeltaTime = 0.02f;
        }
    }

    [Fact]
    public void PushZonePushesTheLocalPlayerTowardTheRingCentreUnlessSkydiving()
    {
        ProgramTests.StartAndEnterMatch();
        Player player = Player.localPlayer;
        Rigidbody hip = player.m_hip.GetComponent<Rigidbody>();
        DontStandHere zone = MakeBox("No Standing", new Vector3(0f, 50f, 0f), new Vector3(4f, 4f, 4f)).AddComponent<DontStandHere>();
        // The zone's collider is a trigger, so the player can stand inside it.
        zone.GetComponent<BoxCollider>().isTrigger = true;
        zone.force = 10f;
        // Moves the player into the zone, lets one frame pass, zeroes the hip's velocity and waits
        // five frames. Only the horizontal velocity gained in that time is returned.
        Vector3 Push()
        {
            player.MovePlayer(zone.transform.position);
            Program.Execute("wait 1");
            hip.velocity = Vector3.zero;
            Program.Execute("wait 5");
            return Vector3.ProjectOnPlane(hip.velocity, Vector3.up);
        }
        NetworkTests.ServerSends(TABGPhoton.Common.EventCode.RING_UPDATE, w =>
        {
            // This ring update carries two bytes, a centre of (0, 50, −100) and a size of 50,
            // followed by a second update with a single byte of 2.
            w.Write((byte)1);
            w.Write((byte)1);
            NetworkTests.WriteV3(w, new Vector3(0f, 50f, -100f));
            w.Write(50f);
        });
        NetworkTests.ServerSends(TABGPhoton.Common.EventCode.RING_UPDATE, w => w.Write((byte)2));

        Vector3 toCentre = Push();
        player.GetComponent<Skydiving>().isSkydiving = true;
        Vector3 skydiving = Push();

        // Outside the circle the push points at its centre along −z, with no sideways part.
        Assert.True(toCentre.z < -0.5f && Mathf.Abs(toCentre.x) < 0.01f, toCentre.ToString());
        // While skydiving no push is applied at all.
        Assert.True(skydiving.magnitude < 0.001f, skydiving.ToString());
        ProgramTests.LeaveRun();
    }

    [Fact]
    public void OutsideRingLookSwapsStandardMaterialsForSharedTransparentCopiesAndBack()
    {
        // A second Shader object made through its non-public constructor, so the standard shader
        // is its own distinct object.
        Shader standard = (Shader)System.Activator.CreateInstance(typeof(Shader), true);
        Make<RingPlayerMaterialHandler>("Ring Materials").standardShader = standard;
        Material skin = new Material(standard) { name = "Skin" };
        // Glass uses a different shader, so it is expected to be left alone.
        Material glass = new Material((Shader)null) { name = "Glass" };
        Player first = MakePlayer(Vector3.zero);
        Player second = MakePlayer(Vector3.zero, false);
        first.m_head.gameObject.AddComponent<MeshRenderer>().sharedMaterials = new[] { skin, glass };
        second.m_head.gameObject.AddComponent<MeshRenderer>().sharedMaterials = new[] { skin };
        // DebugTheRing switches its player on PageUp and back on PageDown.
        first.gameObject.AddComponent<DebugTheRing>();

        Input.SetKey(KeyCode.PageUp, true);
        Frames(1);
        Input.SetKey(KeyCode.PageUp, false);
        // The second player is switched directly through the static call.
        RingPlayerMaterialHandler.SwitchToOutsideRing(second);

        Material[] outside = first.m_head.GetComponent<MeshRenderer>().sharedMaterials;
        // Skin is replaced by a copy and glass is kept; both players get the same copy.
        Assert.NotSame(skin, outside[0]);
        Assert.Same(glass, outside[1]);
        Assert.Same(outside[0], second.m_head.GetComponent<MeshRenderer>().sharedMaterials[0]);
        // The copy uses render queue 3000 while the original skin keeps 2000, so the original
        // material is never edited.
        Assert.Equal(3000, outside[0].renderQueue);
        Assert.Equal(2000, skin.renderQueue);

        Input.SetKey(KeyCode.PageDown, true);
        Frames(1);

        // PageDown puts back the very same original materials.
        Assert.Equal(new[] { skin, glass }, first.m_head.GetComponent<MeshRenderer>().sharedMaterials);
    }

    // Day and night and the atmosphere.

    [Fact]
    public void DayAndNightBlendsLightSkyAndHazeBetweenTheKeyframesAroundTheServersTime()
    {
        ProgramTests.StartAndEnterMatch();
        DayAndNightCycle cycle = Object.FindObjectOfType<DayAndNightCycle>();
        DS_HazeContextItem haze = cycle.zone.Context.m_ContextItems[0];

        // The game-state event carries the state, two points, the time of day 0.25 and a final
        // byte.
        NetworkTests.ServerSends(TABGPhoton.Common.EventCode.GAME_STATE_CHANGED, w =>
        {
            w.Write((byte)GameState.Flying);
            NetworkTests.WriteV3(w, new Vector3(-500f, 200f, 0f));
            NetworkTests.WriteV3(w, new Vector3(500f, 200f, 0f));
            w.Write(0.25f);
            w.Write((byte)0);
        });

        // These values come from the match scene's own keyframes blended at 0.25.
        Assert.Equal(0.5f, cycle.light.intensity, 2);
        Assert.Equal(0f, cycle.postVolume.profile.GetSetting<ColorGrading>().postExposure.value, 2);
        Assert.Equal(0.5f, ShaderValue<Vector4>(cycle.skyMat, "m_properties", "_Color1", "vectorValue").y, 2);
        Assert.Equal(1f, ShaderValue<Vector4>(cycle.sunMat, "m_properties", "_EmissionColor", "vectorValue").x, 2);
        Assert.Equal(0.45f, RenderSettings.ambientSkyColor.r, 2);
        // The haze fog starts at the local player's head height.
        Assert.Equal(Player.localPlayer.m_head.transform.position.y, haze.m_FogStartHeight);
        Assert.Equal(0.25f, cycle.core.Time, 2);

        DayAndNightOverRide overRide = Make<DayAndNightOverRide>("Cave Light");
        // An enabled override with a single keyframe takes the light over, to 0.1, after one
        // frame.
        overRide.timeFrames = new[] { new DayAndNightCycle.TimeOfDay { time = 0f, lightStr = 0.1f } };
        Program.Execute("wait 1");
        Assert.Equal(0.1f, cycle.light.intensity, 3);
        overRide.enabled = false;
        // With the override off, a time just below 1 is expected to wrap to 0 after a frame, and
        // the light to go to 0 with it.
        cycle.SyncTimeOfDay(0.999999f);
        Program.Execute("wait 1");
        Assert.Equal(0f, cycle.timeOfDay, 3);
        Assert.Equal(0f, cycle.light.intensity, 3);
        ProgramTests.LeaveRun();
    }

    [Fact]
    public void BossFightHoldsTheExposureAndAnOfflineStartPicksARandomTime()
    {
        DayAndNightCycle fixedStart = MakeDayAndNight();
        // The second cycle has ignoreRandom off, so it picks its own start time when offline.
        DayAndNightCycle randomStart = MakeDayAndNight(false);
        BossFightHandler.IN_BOSS_FIGHT = true;
        try
        {
            Frames(1);
        }
        finally
        {
            // The flag is static and is cleared even if the frame throws.
            BossFightHandler.IN_BOSS_FIGHT = false;
        }

        // During the boss fight the exposure is held at 1.2, not the 0 these keyframes would give
        // halfway between −1 and 1.
        Assert.Equal(1.2f, fixedStart.postVolume.profile.GetSetting<ColorGrading>().postExposure.value);
        Assert.Equal(0.25f, fixedStart.timeOfDay, 2);
        // The fixed cycle keeps 0.25, while the random start lands elsewhere.
        Assert.NotEqual(fixedStart.timeOfDay, randomStart.timeOfDay);
    }

    // The ocean: water height around the player and the shore data.

    [Fact]
    public void DepthCacheFollowsThePlayerOnlyOnceTheyHaveDriftedAway()
    {
        Player player = PlayerTests.EnterMatchAt(new Vector3(30f, 140f, 0f));
        DepthCacheMover mover = Object.FindObjectOfType<DepthCacheMover>();
        // Before any frame runs, the depth cache is still at the origin.
        Assert.Equal(Vector3.zero, mover.transform.position);

        player.MovePlayer(new Vector3(40f, 142f, 0f));
        Program.Execute("wait 1");
        // After drifting 40 sideways it jumps under the player at a water height of 109.
        Assert.True(Vector3.Distance(new Vector3(40f, 109f, 0f), mover.transform.position) < 0.01f);

        player.MovePlayer(new Vector3(40f, 142f, 30f));
        Program.Execute("wait 1");
        // The second move is 30 sideways and over 40 in 3D with the 33 height gap, yet the cache
        // stays, so the drift is judged without height.
        Assert.True(Vector3.Distance(new Vector3(40f, 109f, 0f), mover.transform.position) < 0.01f);

        player.MovePlayer(new Vector3(40f, 142f, 80f));
        Program.Execute("wait 1");
        // An 80-unit drift moves it again.
        Assert.True(Vector3.Distance(new Vector3(40f, 109f, 80f), mover.transform.position) < 0.01f);
        ProgramTests.LeaveRun();
    }

    [Fact]
    public void ShoreAndTerrainColourBakesWriteTheirTexturesAndPublishThem()
    {
        // The bakes write their PNGs into this folder.
        string textures = Path.Combine(UseDataFolder(), "5 Textures", "GlobalTextures");
        ProgramTests.StartAndEnterMatch();
        OceanShoreSystem shore = Object.FindObjectOfType<OceanShoreSystem>();
        TerrainColorSystem colour = shore.GetComponent<TerrainColorSystem>();
        Light sun = DayAndNightCycle.instance.light;

        // The shore texture, the shore padding of 100 and the terrain-colour texture are published
        // as global shader values, read back through the helper.
        Assert.Same(shore.m_ShoreIntensityTex, ShaderValue<Texture>(typeof(Shader), "s_globals", "_LandfallShoreIntensityTex", "textureValue"));
        Assert.Equal(100f, ShaderValue<float>(typeof(Shader), "s_globals", "_LandfallShorePadding", "floatValue"));
        Assert.Same(colour.m_TerrainColorTexture, ShaderValue<Texture>(typeof(Shader), "s_globals", "_LandfallTerrainColorTex", "textureValue"));

        shore.BakeShoreTexture();
        colour.BakeTerrainColorTexture();

        // The shore map is 2248 wide and both colour maps are 4096 wide.
        Assert.Equal(2248, PngWidth(Path.Combine(textures, "ShoreSDF.png")));
        Assert.Equal(4096, PngWidth(Path.Combine(textures, "TerrainColor.png")));
        Assert.Equal(4096, PngWidth(Path.Combine(textures, "TerrainLODColor.png")));
        // The bake leaves the sun enabled and removes its temporary camera and light.
        Assert.True(sun.enabled);
        Assert.Null(GameObject.Find("WorldCamera"));
        Assert.Null(GameObject.Find("terrainColorLight"));
        // The private kernel method is called by reflection with a radius of 2 and a spread of
        // 2/1.5.
        float[] weights = (float[])typeof(OceanShoreSystem).GetMethod("OneDimensinalKernel", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(shore, new object[] { 2, 2f / 1.5f });
        // The weights are normalised to sum to 1, and the outermost is expected at 0.103.
        Assert.Equal(1f, weights.Sum(), 4);
        Assert.Equal(0.103f, weights[0], 3);
        ProgramTests.LeaveRun();
    }

    // World interactables: elevators, falling trees and their sync.

    [Fact]
    public void ElevatorClosesCarriesThePlayersInsideToTheCalledFloorAndOpensThere()
    {
        Player rider = PlayerTests.EnterMatchAt(new Vector3(40f, 140f, 0f));
        GameObject shaft = new GameObject("Elevators");
        Elevator[] cars = new Elevator[2];
        for (int i = 0; i < 2; i++)
        {
            // Car 0 sits at y 120 and car 1 at y 140, so the floors are 20 apart.
            GameObject car = MakeChild(shaft.transform, "Car " + i, new Vector3(40f, 120f + i * 20f, 0f));
            // The cabin is scaled to 4 × 3 × 4, so its unit trigger covers x 38 to 42 around the
            // car.
            MakeChild(car.transform, "Cabin", car.transform.position + Vector3.up).transform.localScale = new Vector3(4f, 3f, 4f);
            car.transform.Find("Cabin").gameObject.AddComponent<BoxCollider>().isTrigger = true;
            MakeChild(car.transform, "Door", car.transform.position).AddComponent<CurveAnimation>();
            cars[i] = car.AddComponent<Elevator>();
        }
        ElevatorHandler handler = shaft.AddComponent<ElevatorHandler>();
        Landfall.Network.TABGPlayerClient waiting = NetworkTests.OtherPlayerJoins(5, 1, "Waiting");
        // The other player stands at x 45, outside the cabin, so it is not carried.
        NetworkTests.PlayerMovesTo(5, new Vector3(45f, 140f, 0f));
        Program.Execute("wait 1");
        // Car 1, on the rider's floor, starts open.
        Assert.True(cars[1].isOpen);
        Vector3 riding = rider.transform.position;
        Vector3 standing = waiting.PlayerObject.transform.position;
        Transform view = rider.m_playerCamera.transform;
        // The button is placed 1.5 in front of the rider's camera so that pressing E reaches it.
        GameObject button = MakeChild(cars[1].transform, "Button", view.position + view.forward * 1.5f);
        button.AddComponent<BoxCollider>().size = Vector3.one * 0.2f;
        button.AddComponent<InteractableEvent>().onInteract.AddListener(() => cars[1].ButtonPress(0));

        PlayerTests.Run("key E down", "wait 1", "key E up");
        handler.GoToFloor(1);

        // The called car closes and its door plays Out.
        Assert.False(cars[1].isOpen);
        Assert.Equal(CurveAnimationUse.Out, cars[1].GetComponentInChildren<CurveAnimation>().currentState);
        Program.Execute("wait 60");
        // Only the player inside rides down the 20 units to car 0's floor.
        Assert.Equal(riding + new Vector3(0f, -20f, 0f), rider.transform.position);
        Assert.Equal(standing, waiting.PlayerObject.transform.position);
        Assert.False(cars[0].isOpen);
        Program.Execute("wait 200");
        Assert.True(cars[0].isOpen);
        // On arrival car 0 opens, its door plays In, and the handler records car 0 as the open
        // one.
        Assert.Equal(CurveAnimationUse.In, cars[0].GetComponentInChildren<CurveAnimation>().currentState);
        Assert.Equal(0, handler.currentOpenElevator);
        ProgramTests.LeaveRun();
    }

    [Fact]
    public void FastCarFellsATreeThatTheSyncSendsAndATreeFelledElsewhereIsHiddenHere()
    {
        ProgramTests.StartAndEnterMatch();
        RuntimeManager.PlayedOneShots.Clear();
        Transform world = PropDestructionSyncer.instance.wc_TerrainRoot.transform;
        // Both tiles go under the destruction syncer's terrain root; the tree and the bush sit on
        // the second tile.
        MakeTerrain("Tile 0", new Vector3(-100f, 0f, 30f), new Vector3(50f, 10f, 50f), 0f).transform.SetParent(world);
        Terrain tile = MakeTerrain("Tile 1", new Vector3(-25f, -20f, 5f), new Vector3(50f, 10f, 50f), 0f);
        tile.transform.SetParent(world);
        GameObject bush = PlaceOn(tile, "Bush", new Vector3(-10f, 0f, 40f));
        GameObject tree = PlaceOn(tile, "Tree", new Vector3(0f, 0f, 30f));
        // The tree gets a 10-tall collider plus TerrainCollidable and DestructibleObject.
        tree.AddComponent<BoxCollider>().size = new Vector3(1f, 10f, 1f);
        tree.AddComponent<TerrainCollidable>();
        tree.AddComponent<DestructibleObject>();
        GameObject splinters = new GameObject("Splinters");
        MakeChild(splinters.transform, "Particles", Vector3.zero).AddComponent<ParticleSystem>();
        GameObject car = MakeBox("Car", new Vector3(-6f, 0f, 30f), new Vector3(2f, 2f, 2f));
        Rigidbody body = car.AddComponent<Rigidbody>();
        // Gravity is off, so the car keeps a steady 20 along x into the tree at x 0.
        body.useGravity = false;
        body.velocity = new Vector3(20f, 0f, 0f);
        MakeChild(car.transform, "Bumper", car.transform.position).AddComponent<CollisionKillTree>().destrObj = splinters;

        // Within 15 frames the bumper is expected to fell the tree.
        Program.Execute("wait 15");

        Assert.False(tree.activeSelf);
        // Felling does not slow the car.
        Assert.Equal(20f, body.velocity.x, 3);
        // The splinters copy holds the felled tree as its second child, which has a rigidbody and
        // no TerrainCollidable.
        Transform felled = GameObject.Find("Splinters(Clone)").transform.GetChild(1);
        Assert.NotNull(felled.GetComponent<Rigidbody>());
        Assert.False(felled.GetComponent<TerrainCollidable>());
        Assert.Single(RuntimeManager.PlayedOneShots);
        // The payload of the last message sent to the other players with the projectile-sync
        // sub-code is checked.
        byte[] sent = (byte[])ExitGames.Client.Photon.StandIn.PhotonServerStandIn.CustomOperations.Last(o => o.Code == (byte)TABGPhoton.Common.OperationCode.RpcSendMessageToOthers
            && (byte)o.Parameters[(byte)Landfall.Network.ServerParameter.SubOperationCode] == (byte)Landfall.Network.RpcCode.ProjectileSyncEvent).Parameters[(byte)Landfall.Network.ServerParameter.Data];
        Assert.Equal(0, System.BitConverter.ToInt32(sent, 0));
        // Bytes 0 to 3 and 9 to 12 are two ints, laid out like the incoming message below: int, 4
        // bytes, type byte, int.
        Assert.Equal(10001, System.BitConverter.ToInt32(sent, 9));

        // An incoming projectile message of the same layout, carrying 10000, is expected to hide
        // the bush here.
        NetworkTests.ServerSends(TABGPhoton.Common.EventCode.PROJECTILE, w =>
        {
            w.Write(0);
            w.Write(new byte[4]);
            w.Write((byte)SyncProjectileDataType.Int);
            w.Write(10000);
        });
        Assert.True(bush.activeSelf);
        // The bush is hidden only after 30 frames, not at once.
        Program.Execute("wait 30");
        Assert.False(bush.activeSelf);
        ProgramTests.LeaveRun();
    }

    /// <summary>A terrain tile as a scene holds it: Terrain, TerrainCollider and a first child that holds its placed objects.</summary>
    private static Terrain MakeTerrain(string name, Vector3 position, Vector3 size, float height01)
    {
        TerrainData data = new TerrainData();
        // 65 samples over a 64-unit tile put the samples one unit apart.
        data.heightmapResolution = 65;
        data.size = size;
        float[,] heights = new float[65, 65];
        for (int z = 0; z < 65; z++)
        {
            for (int x = 0; x < 65; x++)
            {
                // The same normalised height is set at every sample, so the surface is flat at
                // height01 × size.y.
                heights[z, x] = height01;
            }
        }
        data.SetHeights(0, 0, heights);

        GameObject gameObject = new GameObject(name);
        gameObject.transform.position = position;
        Terrain terrain = gameObject.AddComponent<Terrain>();
        terrain.terrainData = data;
        gameObject.AddComponent<TerrainCollider>().terrainData = data;
        // PlaceOn takes child 0, so this "Objects" holder must be the tile's first child.
        new GameObject("Objects").transform.SetParent(gameObject.transform);
        return terrain;
    }

    private static GameObject MakeChild(Transform parent, string name, Vector3 position)
    {
        GameObject gameObject = new GameObject(name);
        // The object is parented first and then moved, so the given position is in world space.
        gameObject.transform.SetParent(parent);
        gameObject.transform.position = position;
        return gameObject;
    }

    private static GameObject MakeBox(string name, Vector3 position, Vector3 size, Transform parent = null)
    {
        GameObject gameObject = MakeChild(parent, name, position);
        // The box collider is centred on the object, and size is its full extent.
        gameObject.AddComponent<BoxCollider>().size = size;
        return gameObject;
    }

    private static GameObject PlaceOn(Terrain terrain, string name, Vector3 position)
    {
        // Puts the object under the tile's "Objects" holder.
        return MakeChild(terrain.transform.GetChild(0), name, position);
    }

    private static RoadPoint MakePoint(Transform parent, string name, Vector3 position)
    {
        RoadPoint point = MakeChild(parent, name, position).AddComponent<RoadPoint>();
        // Starts with an empty connection list, which the tests then replace.
        point.connections = new RoadPoint[0];
        return point;
    }

    private static string UseDataFolder()
    {
        // Sets the data-path environment variable and then returns Application.dataPath; the tests
        // build their output folders on that path.
        System.Environment.SetEnvironmentVariable("UNITY_DATA_PATH", Path.Combine(Application.persistentDataPath, "Data"));
        return Application.dataPath;
    }

    private static GameObject Chunk(string name, Vector3 position, ChunkObject.ChunkType type, ChunkObject.ChunkingBehaviour behaviour = ChunkObject.ChunkingBehaviour.ActiveWhenPlayerClose, bool terrain = false)
    {
        ChunkObject chunk = Make<ChunkObject>(name);
        chunk.transform.position = position;
        // The type, behaviour and terrain flag are set right after creation.
        chunk.chunkType = type;
        chunk.chunkingBehaviour = behaviour;
        chunk.isTerrain = terrain;
        return chunk.gameObject;
    }

    /// <summary>A player as its prefab carries it (camera, look pivots, hip, torso, head), woken offline as a remote body; the local one is then marked as Initialize(true) marks it.</summary>
    private static Player MakePlayer(Vector3 position, bool local = true)
    {
        // Registers an empty database under the name the player's wake-up reads.
        Resources.Register("EquipableDatabase", ScriptableObject.CreateInstance<EquipableDatabase>());
        GameObject root = new GameObject("Player");
        root.transform.position = position;
        // The camera child carries a StudioListener, a Camera and a PlayerCamera.
        MakeChild(root.transform, "Camera", position + new Vector3(0f, 1.6f, 0f)).AddComponent<StudioListener>().gameObject.AddComponent<Camera>().gameObject.AddComponent<PlayerCamera>();
        MakeChild(root.transform, "X Rot", position).AddComponent<TABG.RotateByMouseInput>();
        MakeChild(root.transform, "Y Rot", position).AddComponent<TABG.MouseYLook>();
        MakeChild(root.transform, "Hip", position + Vector3.up).AddComponent<Hip>();
        GameObject torso = MakeBox("Torso", position + new Vector3(0f, 1.3f, 0f), new Vector3(0.5f, 0.6f, 0.3f), root.transform);
        torso.AddComponent<Rigidbody>().useGravity = false;
        torso.AddComponent<Torso>();
        MakeChild(root.transform, "Head", position + new Vector3(0f, 1.8f, 0f)).AddComponent<Head>();
        // Control is off and Skydiving is disabled, so the body starts idle.
        root.AddComponent<HasControl>().hasControl = false;
        root.AddComponent<RigidbodyHolder>();
        root.AddComponent<Skydiving>().enabled = false;
        root.AddComponent<PlayerDeath>();
        Player player = root.AddComponent<Player>();
        if (local)
        {
            // Only the local player is stored in the static Player.localPlayer; later helpers and
            // tests read it.
            Player.localPlayer = player;
        }
        return player;
    }

    /// <summary>The ring as the server handler spawns it (stage sizes and speeds, base time, ring-death report), with its white and blue circles.</summary>
    private static TheRing MakeRing(out List<string> deaths)
    {
        GameObject gameObject = new GameObject("The Ring");
        // The object stays inactive while the circles and the sound are set, so the ring wakes
        // with them.
        gameObject.SetActive(false);
        TheRing ring = gameObject.AddComponent<TheRing>();
        ring.whiteRing = MakeChild(gameObject.transform, "White", Vector3.zero).transform;
        ring.blueRing = MakeChild(gameObject.transform, "Blue", Vector3.zero).transform;
        ring.moveSound = "event:/Ring/Move";
        gameObject.SetActive(true);
        // Sizes and speeds are set after activation, one entry per stage.
        ring.ringSizes = new[] { 1000f, 400f, 100f };
        ring.ringSpeeds = new[] { 1f, 1.5f, 0.5f };
        ring.SetBaseTime(4f);
        List<string> reported = new List<string>();
        // Each ring death adds a "ring death" entry to the list returned through deaths.
        ring.AddOnRingDeathAction(() => reported.Add("ring death"));
        deaths = reported;
        return ring;
    }

    /// <summary>The day and night cycle as the match scene holds it: keyframes at 0 (dark) and 0.5 (bright), a quarter through the day.</summary>
    private static DayAndNightCycle MakeDayAndNight(bool ignoreRandom = true)
    {
        GameObject gameObject = new GameObject("Day And Night");
        // The object stays inactive until every field is set, so the cycle never wakes half wired.
        gameObject.SetActive(false);
        DayAndNightCycle cycle = gameObject.AddComponent<DayAndNightCycle>();
        PostProcessProfile profile = ScriptableObject.CreateInstance<PostProcessProfile>();
        profile.settings.Add(ScriptableObject.CreateInstance<ColorGrading>());
        cycle.postVolume = gameObject.AddComponent<PostProcessVolume>();
        cycle.postVolume.sharedProfile = profile;
        cycle.light = gameObject.AddComponent<Light>();
        cycle.core = gameObject.AddComponent<DS_HazeCore>();
        cycle.zone = gameObject.AddComponent<DS_HazeZone>();
        cycle.skyMat = new Material((Shader)null);
        cycle.sunMat = new Material((Shader)null);
        cycle.oceanMat = new Material((Shader)null);
        cycle.sunX = MakeChild(gameObject.transform, "Sun X", Vector3.zero).transform;
        cycle.sunY = MakeChild(cycle.sunX, "Sun Y", Vector3.zero).transform;
        // The sun turns from −90 to 270 degrees about x and from 0 to 360 about y over one day.
        cycle.sunXCurve = AnimationCurve.Linear(0f, -90f, 1f, 270f);
        cycle.sunYCurve = AnimationCurve.Linear(0f, 0f, 1f, 360f);
        cycle.timeFrames = new[]
        {
            new DayAndNightCycle.TimeOfDay { time = 0f, lightStr = 0f, exposure = -1f, hazeStr = 1f, sunMatColor = Color.black, skyColor = Color.black, ambienceColor = Color.black, DiffuseColor = Color.black },
            new DayAndNightCycle.TimeOfDay { time = 0.5f, lightStr = 2f, exposure = 1f, hazeStr = 2f, sunMatColor = Color.white, skyColor = Color.white, ambienceColor = Color.white, DiffuseColor = Color.white },
        };
        // At 0.25 the cycle is halfway between the dark keyframe and the bright one.
        cycle.timeOfDay = 0.25f;
        cycle.dayLenght = 1000f;
        // With ignoreRandom off, an offline start picks a random time instead of 0.25.
        cycle.ignoreRandom = ignoreRandom;
        gameObject.SetActive(true);
        return cycle;
    }
}
