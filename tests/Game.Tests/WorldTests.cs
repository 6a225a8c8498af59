using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using AmplifyImpostors;
using Crest;
using DeepSky.Haze;
using EasyRoads3Dv3;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.StandIn;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>The level designer's terrain tools, physics roads, water height, settled props, world chunks and streaming, and the world's export tools.</summary>
public class WorldTests : EngineTest
{
    // Level designer: fix terrain and place buildings/vegetation (notes-5 job 22).

    [Fact]
    public void FixGrassRewritesEveryDetailPrototypeAndTheWindOfEachTerrain()
    {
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

        fixer.FixGrass();

        DetailPrototype[] prototypes = terrain.terrainData.detailPrototypes;
        Assert.Same(grass, prototypes[0].prototypeTexture);
        Assert.Same(flowers, prototypes[1].prototypeTexture);
        Assert.Equal(0.49f, prototypes[0].healthyColor.r, 4);
        Assert.Equal(0.5f, prototypes[0].minHeight, 4);
        Assert.Equal(1f, prototypes[0].maxWidth, 4);
        Assert.Equal(4f, prototypes[1].maxHeight, 4);
        Assert.Equal(DetailRenderMode.GrassBillboard, prototypes[1].renderMode);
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
        terrain.terrainData.terrainLayers = new[] { sand, rock, moss };
        TerrainLayer grass = new TerrainLayer();
        TerrainFixer fixer = Make<TerrainFixer>();
        fixer.groundLayers = new[]
        {
            new TerrainLayerReplacement { replace = false, layer = grass },
            new TerrainLayerReplacement { replace = true, layer = grass },
        };

        fixer.FixTextures();

        Assert.Equal(new[] { sand, grass, moss }, terrain.terrainData.terrainLayers);
    }

    [Fact]
    public void FixTerrainMovesTheTerrainsRootToTheWorldCorner()
    {
        GameObject world = new GameObject("World");
        Terrain terrain = MakeTerrain("Terrain_0_0", new Vector3(10, 0, 10), new Vector3(64, 100, 64), 0.2f);
        terrain.transform.SetParent(world.transform);

        Make<TerrainFixer>().FixTerrain();

        Assert.Equal(new Vector3(-1024, 98, -1024), world.transform.position);
    }

    [Fact]
    public void FixCollisionGroundsABuildingAndPushesItAwayFromWhatItOverlaps()
    {
        Terrain terrain = MakeTerrain("Terrain_0_0", Vector3.zero, new Vector3(64, 120, 64), 1f);
        terrain.gameObject.layer = 12;
        MakeBox("Rock", new Vector3(0, 120, 20), new Vector3(80, 4, 10));
        TerrainCollidable house = Make<TerrainCollidable>("House");
        house.transform.position = new Vector3(5, 120, 20);
        house.terrainMask = 1 << 12;
        house.moveAround = true;

        Make<TerrainFixer>().FixCollision();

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

        TerrainCollidable strong = MakeHouse(new Vector3(20, 120, 20), 2, false);
        TerrainCollidable weak = MakeHouse(new Vector3(24, 120, 20), 1, false, 30f);
        TerrainCollidable jealous = MakeHouse(new Vector3(100, 120, 20), 0, true);
        MakeBox("Fence", new Vector3(103, 122, 20), new Vector3(1, 4, 1));
        TerrainCollidable sheltered = MakeHouse(new Vector3(150, 125, 20), 0, true);
        MakeBox("Bush", new Vector3(152, 125, 20), new Vector3(1, 4, 1)).layer = 21;
        TerrainCollidable sunken = MakeHouse(new Vector3(100, 100, 150), 5, false);
        MakeBox("Pier", new Vector3(102, 100, 150), new Vector3(1, 4, 1));

        foreach (TerrainCollidable house in new[] { strong, weak, jealous, sheltered, sunken })
        {
            house.Collide();
        }

        Assert.True(strong != null);
        Assert.True(weak == null);
        Assert.True(jealous == null);
        Assert.True(sheltered != null);
        Assert.Equal(120f, sheltered.transform.position.y, 3);
        Assert.True(sunken == null);
    }

    [Fact]
    public void FixSettleDropsEachBuildingOntoWhatIsBelowIt()
    {
        MakeBox("Ground", new Vector3(0, -1, 0), new Vector3(100, 2, 100));
        TerrainCollidable house = Make<TerrainCollidable>();
        house.transform.position = new Vector3(3, 4, 3);

        Make<TerrainFixer>().FixSettle();

        Assert.Equal(new Vector3(3, 0, 3), house.transform.position);
    }

    [Fact]
    public void FixSmoothingFlattensTheGroundUnderTheBuildingAndStitchesTheNeighbourTile()
    {
        Terrain west = MakeTerrain("Terrain_0_0", Vector3.zero, new Vector3(64, 100, 64), 0.3f);
        Terrain east = MakeTerrain("Terrain_1_0", new Vector3(64, 0, 0), new Vector3(64, 100, 64), 0.1f);
        SmoothTerrainUnderBuilding smoother = Make<SmoothTerrainUnderBuilding>();
        smoother.transform.position = new Vector3(20, 50, 30);

        Make<TerrainFixer>().FixSmoothing();

        Assert.Equal(50f, west.terrainData.GetHeight(20, 30), 2);
        Assert.Equal(50f, west.terrainData.GetHeight(24, 30), 2);
        Assert.Equal(50f, west.terrainData.GetHeight(20, 26), 2);
        Assert.Equal(30f, west.terrainData.GetHeight(40, 30), 2);
        Assert.Equal(30f, west.terrainData.GetHeight(0, 10), 2);
        Assert.Equal(30f, east.terrainData.GetHeight(0, 10), 2);
        Assert.Equal(10f, east.terrainData.GetHeight(1, 10), 2);
    }

    [Fact]
    public void TreeReplacementSinksAndCullsOnlyObjectsOfItsKind()
    {
        Random.InitState(7);
        Terrain terrain = MakeTerrain("Terrain_0_0", Vector3.zero, new Vector3(64, 100, 64), 0.2f);
        GameObject bigPine = PlaceOn(terrain, "Pine", new Vector3(10, 20, 10));
        bigPine.transform.localScale = Vector3.one * 2f;
        GameObject smallPine = PlaceOn(terrain, "Pine", new Vector3(20, 20, 10));
        GameObject rock = PlaceOn(terrain, "Rock", new Vector3(30, 20, 10));
        TreeReplacement pines = new TreeReplacement { replaceWithName = "Pine", moveDownPerScaleCurve = AnimationCurve.Linear(0, 0, 4, 4) };

        pines.PlantMe();

        Assert.Equal(18f, bigPine.transform.position.y, 3);
        Assert.Equal(19f, smallPine.transform.position.y, 3);
        Assert.Equal(20f, rock.transform.position.y, 3);

        pines.Cull();
        Assert.True(bigPine != null);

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
        PlaceOn(terrain, "Hut", new Vector3(20, 60, 30));
        PlaceOn(terrain, "Rock", new Vector3(50, 80, 30));
        TerrainFixer fixer = Make<TerrainFixer>();
        fixer.treeReplacements = new[] { new TreeReplacement { replaceWithName = "Hut", smoothingOffset = new Vector3(0, -10, 0) } };

        fixer.treeReplacements[0].SmoothGroundForMe();

        Assert.Equal(50f, terrain.terrainData.GetHeight(20, 30), 2);
        Assert.Equal(30f, terrain.terrainData.GetHeight(50, 30), 2);
        Assert.True(fixer.GetComponent<SmoothTerrainUnderBuilding>() == null);
    }

    [Fact]
    public void PlaceCompoundGroupsOverlappingChildrenAndDropsEachOntoTheTerrain()
    {
        GameObject ground = MakeBox("Ground", new Vector3(0, -1, 0), new Vector3(200, 2, 200));
        ground.layer = LayerMask.NameToLayer("Terrain");
        TerrainPlacer placer = Make<TerrainPlacer>();
        GameObject shed = MakeBox("Shed", new Vector3(0, 10, 0), new Vector3(2, 2, 2), placer.transform);
        GameObject porch = MakeBox("Porch", new Vector3(1.5f, 10, 0), new Vector3(2, 2, 2), placer.transform);
        GameObject well = MakeBox("Well", new Vector3(20, 15, 0), new Vector3(2, 2, 2), placer.transform);
        GameObject tower = MakeBox("Tower", new Vector3(40, 12, 0), new Vector3(2, 2, 2), placer.transform);
        GameObject foot = new GameObject("Foot");
        foot.transform.SetParent(tower.transform);
        foot.transform.localPosition = new Vector3(0, -1, 0);
        foot.AddComponent<TerrainPlacerGroundPoint>();

        placer.PlaceCompound();

        Transform group = shed.transform.parent;
        Assert.NotNull(group.GetComponent<TerrainPlacerGroup>());
        Assert.Same(placer.transform, group.parent);
        Assert.Same(group, porch.transform.parent);
        Assert.Same(placer.transform, well.transform.parent);
        Assert.Equal(-0.2f, shed.GetComponent<Collider>().bounds.min.y, 3);
        Assert.Equal(-0.2f, porch.GetComponent<Collider>().bounds.min.y, 3);
        Assert.Equal(1.5f, porch.transform.position.x, 3);
        Assert.Equal(-0.2f, well.GetComponent<Collider>().bounds.min.y, 3);
        Assert.Equal(0f, foot.transform.position.y, 3);
    }

    [Fact]
    public void GroupObjetsMergesTwoGroupsThatALaterOverlapJoins()
    {
        TerrainPlacer placer = Make<TerrainPlacer>();
        MakeBox("A", new Vector3(0, 0, 0), new Vector3(2, 1, 1), placer.transform);
        MakeBox("B", new Vector3(1.5f, 0, 0), new Vector3(2, 1, 1), placer.transform);
        MakeBox("C", new Vector3(10, 0, 0), new Vector3(2, 1, 1), placer.transform);
        MakeBox("D", new Vector3(11.5f, 0, 0), new Vector3(2, 1, 1), placer.transform);
        MakeBox("Bridge", new Vector3(5, 0, 0), new Vector3(12, 1, 1), placer.transform);

        placer.GroupObjets();

        TerrainPlacerGroup group = Assert.Single(placer.GetComponentsInChildren<TerrainPlacerGroup>());
        Assert.Same(placer.transform, group.transform.parent);
        Assert.Equal(new[] { "A", "B", "Bridge", "C", "D" }, Enumerable.Range(0, group.transform.childCount).Select(i => group.transform.GetChild(i).name).OrderBy(n => n));
    }

    [Fact]
    public void SnapToGroundOnStartLandsOnMapOrTerrainFacingAlongTheNormal()
    {
        MakeBox("Ground", new Vector3(0, -1, 0), new Vector3(50, 2, 50)).layer = LayerMask.NameToLayer("Map");
        MakeBox("Roof", new Vector3(40, 5, 0), new Vector3(10, 2, 10));
        SnapToGround sign = Make<SnapToGround>();
        sign.auto = true;
        sign.transform.position = new Vector3(2, 30, 2);
        SnapToGround floating = Make<SnapToGround>();
        floating.auto = true;
        floating.transform.position = new Vector3(40, 30, 0);

        Frames(1);

        Assert.Equal(new Vector3(2, 0, 2), sign.transform.position);
        Assert.True(Vector3.Angle(Vector3.up, sign.transform.forward) < 0.01f);
        Assert.Equal(new Vector3(40, 30, 0), floating.transform.position);
    }

    [Fact]
    public void TerrainBlendingSendsItsValuesAndTurnsTheBlendOffWhileDisabled()
    {
        Engine.BeginBuild();
        TerrainBlending blending = Make<TerrainBlending>();
        MeshRenderer renderer = blending.gameObject.AddComponent<MeshRenderer>();
        blending.YOffset = 2f;
        blending.Falloff = 4f;
        blending.blendAlpha = 0.5f;
        Engine.EndBuild();

        float Value(string property)
        {
            MaterialPropertyBlock block = new MaterialPropertyBlock();
            renderer.GetPropertyBlock(block);
            return ShaderValue<float>(block, property, "floatValue");
        }

        Frames(1);
        Assert.Equal(2f, Value("_YOffset"));
        Assert.Equal(0.25f, Value("_Fallof"));
        Assert.Equal(0.5f, Value("_BlendAlpha"));

        blending.enabled = false;
        Assert.Equal(0f, Value("_BlendAlpha"));

        blending.enabled = true;
        Frames(1);
        Assert.Equal(0.5f, Value("_BlendAlpha"));
        Assert.Equal(2f, Value("_YOffset"));
    }

    // Build physics roads from road points (notes-5 job 24).

    [Fact]
    public void RoadCreatorChainsJointedBallsEveryThirtyUnitsBetweenConnectedPoints()
    {
        GameObject ball = MakeBox("Ball", new Vector3(0, -500, 0), Vector3.one);
        RoadCreator creator = Make<RoadCreator>();
        creator.ballSource = ball;
        RoadPoint start = MakePoint(creator.transform, "Start", new Vector3(0, 0, 0));
        RoadPoint far = MakePoint(creator.transform, "Far", new Vector3(95, 0, 0));
        RoadPoint near = MakePoint(creator.transform, "Near", new Vector3(0, 0, 40));
        start.connections = new[] { far, near };

        Frames(2);

        foreach (RoadPoint point in new[] { start, far, near })
        {
            Assert.Equal(point.transform.position.x, point.mySegment.transform.position.x, 3);
            Assert.Equal(1.2f, point.mySegment.transform.localScale.x, 3);
            Assert.Equal(RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionZ, point.mySegment.GetComponent<Rigidbody>().constraints);
        }
        Road[] roads = creator.GetComponentsInChildren<Road>();
        Assert.Equal(2, roads.Length);
        Road longRoad = roads.Single(r => r.lastPoint == far.gameObject);
        Assert.Same(start.gameObject, longRoad.firstPoint);
        Assert.Equal(2, longRoad.transform.childCount);
        Transform first = longRoad.transform.GetChild(0);
        Transform second = longRoad.transform.GetChild(1);
        Assert.Equal(30f, first.position.x, 3);
        Assert.Equal(60f, second.position.x, 3);
        ConfigurableJoint firstJoint = first.GetComponent<ConfigurableJoint>();
        Assert.Same(start.mySegment.GetComponent<Rigidbody>(), firstJoint.connectedBody);
        Assert.Equal(new[] { first.GetComponent<Rigidbody>(), far.mySegment.GetComponent<Rigidbody>() },
            second.GetComponents<ConfigurableJoint>().Select(j => j.connectedBody));
        Assert.Equal(ConfigurableJointMotion.Limited, firstJoint.angularZMotion);
        Assert.Equal(2f, firstJoint.linearLimit.limit);
        Assert.Equal(35f, firstJoint.angularZLimit.limit);

        Road shortRoad = roads.Single(r => r.lastPoint == near.gameObject);
        Assert.Equal(0, shortRoad.transform.childCount);
        Assert.Same(near.mySegment.GetComponent<Rigidbody>(), start.mySegment.GetComponents<ConfigurableJoint>().Single().connectedBody);
    }

    [Fact]
    public void ConnectToClosestHandsTheConnectionsToTheNearestPointWithinRange()
    {
        GameObject network = new GameObject("Network");
        RoadPoint merged = MakePoint(network.transform, "Merged", new Vector3(0, 0, 0));
        RoadPoint keeper = MakePoint(network.transform, "Keeper", new Vector3(10, 0, 0));
        RoadPoint town = MakePoint(network.transform, "Town", new Vector3(500, 0, 0));
        RoadPoint port = MakePoint(network.transform, "Port", new Vector3(0, 0, 800));
        merged.connections = new[] { town };
        keeper.connections = new[] { port };
        GameObject island = new GameObject("Island");
        RoadPoint lonely = MakePoint(island.transform, "Lonely", new Vector3(3000, 0, 0));
        MakePoint(island.transform, "Distant", new Vector3(5000, 0, 0));

        merged.ConnectToClosest();
        lonely.ConnectToClosest();

        Assert.True(merged == null);
        Assert.Equal(new[] { port, town }, keeper.connections);
        Assert.True(lonely != null);
    }

    [Fact]
    public void CreateNewRoadAddsASiblingPointConnectedBackToThisOne()
    {
        GameObject network = new GameObject("Network");
        RoadPoint junction = MakePoint(network.transform, "Junction", new Vector3(5, 0, 5));
        RoadPoint town = MakePoint(network.transform, "Town", new Vector3(500, 0, 0));
        junction.connections = new[] { town };

        junction.CreateNewRoad();

        RoadPoint branch = network.GetComponentsInChildren<RoadPoint>().Single(p => p != junction && p != town);
        Assert.Equal("Junction", branch.name);
        Assert.Equal(new Vector3(5, 0, 5), branch.transform.position);
        Assert.Equal(new[] { junction }, branch.connections);
        Assert.Equal(new[] { town }, junction.connections);
    }

    [Fact]
    public void CheckForGroundHitsOnlyTheMapLayer()
    {
        MakeBox("Island", new Vector3(0, -1, 0), new Vector3(20, 2, 20)).layer = LayerMask.NameToLayer("Map");
        MakeBox("Raft", new Vector3(50, -1, 0), new Vector3(20, 2, 20));

        Assert.Equal(new Vector3(0, 0, 0), RaycastFunctions.CheckForGround(new Vector3(0, 40, 0)).point);
        Assert.Null(RaycastFunctions.CheckForGround(new Vector3(50, 40, 0)).transform);
    }

    // Load the world and its water data (notes-4 job 29); water level (notes-5 job 21).

    [Fact]
    public void WaterHeightFollowsTheOceanUntilATemporaryWaterOverridesIt()
    {
        Make<MapSettings>();
        Make<OceanRenderer>().transform.position = new Vector3(0, 100, 0);
        Vector3 shore = new Vector3(10, 0, 10);
        Assert.Equal(100f, MapSettings.GetCurrentWaterHeight(shore));
        Assert.Equal(109f, MapSettings.GetCurrentWaterHeight());

        GameObject flood = new GameObject("Flood");
        flood.SetActive(false);
        flood.transform.position = new Vector3(0, 80, 0);
        flood.AddComponent<TempWaterHeight>();
        flood.SetActive(true);
        SetWaterHeight buoy = Make<SetWaterHeight>();

        Assert.Equal(80f, MapSettings.GetCurrentWaterHeight(shore));
        Assert.Equal(80f, buoy.transform.position.y);

        flood.SetActive(false);

        Assert.Equal(100f, MapSettings.GetCurrentWaterHeight(shore));
        Assert.Equal(109f, MapSettings.GetCurrentWaterHeight());
    }

    [Fact]
    public void MapSettingsSetsItsHeightOnAwakeAndPutsTheDefaultBackWhenDestroyed()
    {
        Engine.BeginBuild();
        MapSettings map = Make<MapSettings>();
        map.waterHeight = 60f;
        Engine.EndBuild();

        Assert.Equal(60f, MapSettings.GetCurrentWaterHeight(Vector3.zero));

        Object.DestroyImmediate(map.gameObject);

        Assert.Equal(109f, MapSettings.GetCurrentWaterHeight());
        Assert.Null(MapSettings.instance);
    }

    [Fact]
    public void WaterSettingUploadsEachWaveAtTheSameIndexOfEveryArray()
    {
        ZenvaTro.WaterSetting setting = ScriptableObject.CreateInstance<ZenvaTro.WaterSetting>();
        ZenvaTro.WaterSetting.GerstnerWaveSetting swell = new ZenvaTro.WaterSetting.GerstnerWaveSetting { _direction = 90f, _phase = 1f, _wavelength = 40f };
        SetField(swell, "_amplitude", 2f);
        SetField(swell, "_steepness", 0.3f);
        ZenvaTro.WaterSetting.GerstnerWaveSetting chop = new ZenvaTro.WaterSetting.GerstnerWaveSetting { _direction = 0f, _wavelength = 5f };
        SetField(chop, "_amplitude", 0.5f);
        SetField(setting, "_waves", new[] { swell, chop });
        Material ocean = new Material((Shader)null);

        setting.ApplyShaderVariables(109f, ocean);

        Assert.Equal(new[] { 2f, 0.5f }, ShaderValue<float[]>(ocean, "_GerstnerAmplitudes", "floatArray"));
        Assert.Equal(new[] { 1f, 0f }, ShaderValue<float[]>(ocean, "_GerstnerPhases", "floatArray"));
        Assert.Equal(new[] { 40f, 5f }, ShaderValue<float[]>(ocean, "_GerstnerWavelengths", "floatArray"));
        Assert.Equal(new[] { 0.3f, 0f }, ShaderValue<float[]>(ocean, "_GerstnerSteepness", "floatArray"));
        Vector4[] directions = ShaderValue<Vector4[]>(ocean, "_GerstnerDirections", "vectorArray");
        Assert.True(Vector4.Distance(new Vector4(1, 0, 0, 0), directions[0]) < 1e-5f);
        Assert.True(Vector4.Distance(new Vector4(0, 0, 1, 0), directions[1]) < 1e-5f);
        Assert.Equal(109f, ShaderValue<float>(ocean, "_WaterSurfaceHeight", "floatValue"));
    }

    [Fact]
    public void PdsoReverseTurnsThePropOverAroundItsColliderCentre()
    {
        PDSOReverse crate = Make<PDSOReverse>();
        BoxCollider box = crate.gameObject.AddComponent<BoxCollider>();
        box.center = new Vector3(0, 1, 0);
        box.size = new Vector3(1, 2, 1);
        PDSO prop = crate;

        prop.Stop();
        Frames(2);

        Assert.True(Vector3.Angle(Vector3.down, crate.transform.up) < 0.01f);
        Assert.True(Vector3.Distance(new Vector3(0, 1, 0), box.bounds.center) < 1e-4f);
    }

    [Fact]
    public void PdsoRootDropsItsRigidbodyAndSinksByPartOfItsHeight()
    {
        Random.InitState(3);
        PDSORoot stump = Make<PDSORoot>();
        stump.rootHeight = 0.4f;
        stump.gameObject.AddComponent<Rigidbody>().isKinematic = true;
        MakeBox("Trunk", Vector3.zero, new Vector3(1, 2, 1), stump.transform);

        stump.Stop();
        Frames(2);
        Assert.True(stump.GetComponent<Rigidbody>() != null);
        Frames(2);

        Assert.True(stump.GetComponent<Rigidbody>() == null);
        Assert.InRange(stump.transform.position.y, -0.8f, -0.4f);
    }

    [Fact]
    public void PdsoLookUpTorquesATiltedPropBackUpright()
    {
        PDSOLookUp barrel = Make<PDSOLookUp>();
        barrel.force = 0.01f;
        Rigidbody body = barrel.gameObject.AddComponent<Rigidbody>();
        body.useGravity = false;
        barrel.gameObject.AddComponent<BoxCollider>();
        barrel.transform.rotation = Quaternion.Euler(0, 0, 30);

        Frames(5);

        Assert.True(body.angularVelocity.z < 0f);
        Assert.InRange(Vector3.Angle(Vector3.up, barrel.transform.up), 25f, 29.9f);
    }

    [Fact]
    public void AddRandomPositionKeepsAPropOnlyWhenThePhysicsPlacerAllowsIt()
    {
        Random.InitState(5);
        PhysicsPlacer placer = Make<PhysicsPlacer>();
        placer.allowHousePhysicsSpawn = false;
        AddRandomPosition chair = Make<AddRandomPosition>();
        Frames(1);
        Assert.True(chair == null);

        placer.allowHousePhysicsSpawn = true;
        AddRandomPosition table = Make<AddRandomPosition>();
        table.transform.position = new Vector3(10, 0, 10);
        Frames(1);

        Assert.True(table != null);
        Assert.Equal(2f, Vector3.Distance(new Vector3(10, 0, 10), table.transform.position), 3);
    }

    [Fact]
    public void PointsIntoRoadFitsEachRoadsMarkersToItsChildsPoints()
    {
        Engine.BeginBuild();
        PointsIntoRoad builder = Make<PointsIntoRoad>();
        ERModularRoad longRoad = Make<ERModularRoad>();
        ERModularRoad shortRoad = Make<ERModularRoad>();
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

        Assert.Equal(chains[0], (List<Vector3>)GetField(longRoad.road, "m_markers"));
        Assert.Equal(chains[1], (List<Vector3>)GetField(shortRoad.road, "m_markers"));
    }

    [Fact]
    public void OpenDoorPlaysTheDoorsAnimation()
    {
        Engine.BeginBuild();
        MapDoorTAG door = Make<MapDoorTAG>();
        CodeAnimationTABG slide = door.gameObject.AddComponent<CodeAnimationTABG>();
        slide.playOnAwake = false;
        slide.animationType = CodeAnimationTABG.AnimationType.Position;
        slide.curve = AnimationCurve.Linear(0, 0, 1, 1);
        slide.multiplier = 3f;
        slide.useX = false;
        slide.useZ = false;
        slide.duration = 0.1f;
        slide.endEvent = new UnityEvent();
        Engine.EndBuild();
        Frames(2);
        Assert.Equal(0f, door.transform.localPosition.y);

        door.OpenDoor();
        Frames(10);

        Assert.Equal(3f, door.transform.localPosition.y, 3);
    }

    // Stream world chunks by player distance (notes-1 job 23), streaming profiles (notes-5 job 20).

    [Fact]
    public void ChunkingSystemHidesEveryChunkOnAwakeAndMapsPositionsToChunks()
    {
        Engine.BeginBuild();
        ChunkingSystem system = Make<ChunkingSystem>();
        system.SetupChunks();
        for (int x = 0; x < 16; x++)
        {
            for (int y = 0; y < 16; y++)
            {
                system.SetChunk(x, y, new ChunkingSystem.Chunk(new GameObject("Chunk").transform));
            }
        }
        Terrain tile = MakeTerrain("Terrain_0_5", Vector3.zero, new Vector3(256, 100, 256), 0.2f);
        ChunkingSystem.Chunk chunk = system.GetChunk(0, 10);
        chunk.Terrain = tile.transform;
        system.SetChunk(0, 10, chunk);
        Engine.EndBuild();

        Assert.All(system.SerializedChunks, c => Assert.False(c.ChunkParent.gameObject.activeSelf));
        Assert.False(tile.gameObject.activeSelf);
        Assert.Equal(new Vector2Int(0, 10), system.GetChunkIDFromWorldPos(new Vector3(-1000, 40, 300)));
        Assert.Equal(new Vector2Int(8, 7), system.GetChunkIDFromWorldPos(new Vector3(0, 0, -1)));
        Assert.Equal(new Vector2Int(15, 0), system.GetChunkIDFromWorldPos(new Vector3(5000, 0, -5000)));
    }

    [Fact]
    public void ChunkChildrenMovesEachChildUnderTheNearestTerrain()
    {
        Terrain west = MakeTerrain("Terrain_0_0", Vector3.zero, new Vector3(256, 100, 256), 0.2f);
        Terrain east = MakeTerrain("Terrain_1_0", new Vector3(256, 0, 0), new Vector3(256, 100, 256), 0.2f);
        ChunkChildren chunker = Make<ChunkChildren>();
        GameObject hut = MakeChild(chunker.transform, "Hut", new Vector3(240, 0, 100));
        GameObject barn = MakeChild(chunker.transform, "Barn", new Vector3(270, 0, 100));
        GameObject satellite = MakeChild(chunker.transform, "Satellite", new Vector3(0, 200000, 0));

        Frames(1);

        Assert.Same(west.transform, hut.transform.parent);
        Assert.Same(east.transform, barn.transform.parent);
        Assert.Null(satellite.transform.parent);
        Assert.Equal(0, chunker.transform.childCount);
    }

    [Fact]
    public void ColliderSceneRegistersWithTheTaggedManagerAndWorldMover()
    {
        GameObject managerObject = new GameObject("Collider Streamer Manager");
        managerObject.tag = ColliderStreamerManager.COLLIDERSTREAMERMANAGERTAG;
        ColliderStreamerManager manager = managerObject.AddComponent<ColliderStreamerManager>();
        GameObject moverObject = new GameObject("World Mover");
        moverObject.tag = WorldMover.WORLDMOVERTAG;
        WorldMover mover = moverObject.AddComponent<WorldMover>();
        ColliderScene scene = Make<ColliderScene>();

        Frames(1);

        Assert.Equal(new MonoBehaviour[] { scene }, (List<MonoBehaviour>)GetField(manager, "m_colliderScenes"));
        Assert.Equal(new[] { scene.transform }, (List<Transform>)GetField(mover, "m_objectsToMove"));
    }

    [Fact]
    public void AddAllMeshesToImpostorHandsItEveryChildMeshRenderer()
    {
        AmplifyImpostor impostor = Make<AmplifyImpostor>();
        MeshRenderer roof = MakeChild(impostor.transform, "Roof", Vector3.zero).AddComponent<MeshRenderer>();
        MeshRenderer walls = MakeChild(roof.transform, "Walls", Vector3.zero).AddComponent<MeshRenderer>();
        impostor.gameObject.AddComponent<AddAllMeshesToImpostor>();

        Frames(1);

        Assert.Equal(new Renderer[] { roof, walls }, impostor.Renderers);
    }

    [Fact]
    public void PlayerStreamDataMirrorsTheTerrainStreamersGridPosition()
    {
        Streamer streamer = Make<Streamer>("Terrain_LOD0_Streamer");
        PlayerStreamData data = Make<PlayerStreamData>();
        streamer.PositionX = 3;
        streamer.PositionY = 1;
        streamer.PositionZ = 7;

        Frames(1);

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
        ((List<Streamer>)GetField(tweaker, "m_streamersToDisableWhenSkydiving")).Add(props);
        ((List<Streamer>)GetField(tweaker, "m_streamersToRemoveMinLoadingRangeWhenSkydiving")).Add(terrain);
        ((List<Streamer>)GetField(tweaker, "m_streamersToTweakWhenSkydiving")).Add(buildings);
        Engine.EndBuild();

        tweaker.DoTweakSkydivingStreams();

        Assert.False(props.enabled);
        Assert.False(terrain.useLoadingRangeMin);
        Assert.Equal(8, buildings.maxParallelSceneLoading);
        Assert.Equal(1, buildings.sceneLoadWaitFrames);

        tweaker.DoTweakGroundedStreams();

        Assert.True(props.enabled);
        Assert.True(terrain.useLoadingRangeMin);
        Assert.Equal(2, buildings.maxParallelSceneLoading);
        Assert.Equal(5, buildings.sceneLoadWaitFrames);
    }

    // Place and ground level objects in the editor (notes-1 job 24), haze contexts (notes-1 job 22).

    [Fact]
    public void CompoundPlacerSnapsChildrenAboveTheGroundThenTiltsThemToTheSlope()
    {
        GameObject hill = MakeBox("Hill", Vector3.zero, new Vector3(100, 2, 100));
        hill.transform.rotation = Quaternion.Euler(0, 0, 20);
        CompoundPlacer compound = Make<CompoundPlacer>();
        compound.mapMask = 1 << hill.layer;
        GameObject tent = MakeChild(compound.transform, "Tent", new Vector3(0, 10, 5));
        GameObject flag = MakeChild(compound.transform, "Flag", new Vector3(500, 10, 0));

        compound.Go();

        float surface = 1f / Mathf.Cos(20f * Mathf.Deg2Rad);
        Assert.Equal(surface + 0.2f, tent.transform.position.y, 3);
        Assert.Equal(Quaternion.identity, tent.transform.rotation);

        Frames(2);

        Assert.Equal(surface + 0.2f, tent.transform.position.y, 3);
        Assert.True(Vector3.Angle(hill.transform.up, tent.transform.up) < 0.01f);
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
        Frames(1);

        void PressC()
        {
            Program.Execute("key C down");
            Frames(1);
            Program.Execute("key C up");
            Frames(1);
        }

        PressC();
        Assert.Same(dusk, view.ContextAsset);
        Assert.True(view.OverrideContextAsset);

        PressC();
        Assert.Same(day, view.ContextAsset);
    }

    // Icons and impostor views (notes-5 job 23); the impostor package's TGA encoder and triangulator.

    [Fact]
    public void ThrowableIconGeneratorPhotographsEveryParrotOneAtATime()
    {
        string data = UseDataFolder();
        EquipableDatabase database = ScriptableObject.CreateInstance<EquipableDatabase>();
        DatabaseEntry parrot = Make<DatabaseEntry>("Parrot");
        parrot.itemID = "parrot_red";
        DatabaseEntry macaw = Make<DatabaseEntry>("Macaw");
        macaw.itemID = "parrot_blue";
        database.Parrots = new[] { parrot, macaw };
        Resources.Register("EquipableDatabase", database);
        Engine.BeginBuild();
        ThrowableIconGenerator generator = Make<ThrowableIconGenerator>();
        generator.cam = new GameObject("Camera").AddComponent<Camera>();
        Engine.EndBuild();

        Frames(4);

        string folder = Path.Combine(data, "5 Textures", "GeneratedParrotIcons");
        Assert.Equal(256, PngWidth(Path.Combine(folder, "parrot_red.png")));
        Assert.Equal(256, PngWidth(Path.Combine(folder, "parrot_blue.png")));
        Assert.Equal(new[] { parrot, macaw }, Object.FindObjectsOfType<DatabaseEntry>().OrderBy(e => e.name == "Macaw"));
    }

    [Fact]
    public void TallWorkExporterWritesAColourAndADepthViewForEverySide()
    {
        string colourFolder = Path.Combine(UseDataFolder(), "5 Textures", "TallWork");
        Directory.CreateDirectory(Path.Combine(colourFolder, "Depth"));
        Engine.BeginBuild();
        TallWorkExporter exporter = Make<TallWorkExporter>();
        exporter.sides = 4;
        MakeChild(exporter.transform, "Camera", Vector3.zero).AddComponent<Camera>();

        exporter.Export();

        Engine.EndBuild();
        Assert.Equal(4, Directory.GetFiles(colourFolder, "TallworkLOD*.png").Length);
        Assert.Equal(128, PngWidth(Path.Combine(colourFolder, "TallworkLOD3.png")));
        Assert.Equal(64, PngWidth(Path.Combine(colourFolder, "Depth", "TallworkLODDepth3.png")));
        Assert.Equal(270f, exporter.transform.localEulerAngles.y, 3);
        Assert.False(exporter.gameObject.activeSelf);
    }

    [Fact]
    public void EncodeToTgaRunsNeverCrossARowAndRawPacketsCarryTheirPixels()
    {
        Camera camera = Make<Camera>();
        RenderTexture target = new RenderTexture(4, 2, 0);
        camera.targetTexture = target;
        RenderTexture.active = target;

        Texture2D Paint(TextureFormat format)
        {
            Texture2D texture = new Texture2D(4, 2, format, false);
            camera.backgroundColor = Color.white;
            camera.Render();
            texture.ReadPixels(new Rect(0, 0, 4, 2), 0, 0);
            camera.backgroundColor = Color.green;
            camera.Render();
            texture.ReadPixels(new Rect(0, 0, 1, 1), 0, 0);
            return texture;
        }

        byte[] rle = Paint(TextureFormat.RGBA32).EncodeToTGA();
        Assert.Equal(10, rle[2]);
        Assert.Equal(4, rle[12]);
        Assert.Equal(2, rle[14]);
        Assert.Equal(32, rle[16]);
        byte[] green = { 0, 255, 0, 255 };
        byte[] white = { 255, 255, 255, 255 };
        byte[] packets = new byte[] { 0x01 }.Concat(green).Concat(white)
            .Concat(new byte[] { 0x81 }).Concat(white)
            .Concat(new byte[] { 0x83 }).Concat(white).ToArray();
        Assert.Equal(packets, rle.Skip(18).Take(packets.Length));
        Assert.Equal(18 + packets.Length + 8 + 18, rle.Length);
        Assert.Equal((byte)'T', rle[18 + packets.Length + 8]);

        byte[] raw = Paint(TextureFormat.RGBAFloat).EncodeToTGA(Texture2DEx.Compression.None);
        Assert.Equal(2, raw[2]);
        Assert.Equal(24, raw[16]);
        Assert.Equal(18 + 8 * 3 + 8 + 18, raw.Length);
        Assert.Equal(new byte[] { 0, 255, 0, 255, 255, 255 }, raw.Skip(18).Take(6));
    }

    [Fact]
    public void TriangulatorClipsEarsWithoutCuttingAcrossAReflexCorner()
    {
        Vector2[] lShape = { new Vector2(0, 0), new Vector2(2, 0), new Vector2(2, 1), new Vector2(1, 1), new Vector2(1, 2), new Vector2(0, 2) };
        Vector2[] square = { new Vector2(0, 0), new Vector2(0, 1), new Vector2(1, 1), new Vector2(1, 0) };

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

        float[] lAreas = Areas(lShape, new Triangulator(lShape).Triangulate());
        float[] squareAreas = Areas(square, new Triangulator(square).Triangulate());

        Assert.Equal(4, lAreas.Length);
        Assert.All(lAreas, a => Assert.True(a < 0f));
        Assert.Equal(-3f, lAreas.Sum(), 4);
        Assert.Equal(2, squareAreas.Length);
        Assert.Equal(-1f, squareAreas.Sum(), 4);
    }

    /// <summary>A terrain tile as a scene holds it: Terrain, TerrainCollider and a first child that holds its placed objects.</summary>
    private static Terrain MakeTerrain(string name, Vector3 position, Vector3 size, float height01)
    {
        TerrainData data = new TerrainData();
        data.heightmapResolution = 65;
        data.size = size;
        float[,] heights = new float[65, 65];
        for (int z = 0; z < 65; z++)
        {
            for (int x = 0; x < 65; x++)
            {
                heights[z, x] = height01;
            }
        }
        data.SetHeights(0, 0, heights);

        GameObject gameObject = new GameObject(name);
        gameObject.transform.position = position;
        Terrain terrain = gameObject.AddComponent<Terrain>();
        terrain.terrainData = data;
        gameObject.AddComponent<TerrainCollider>().terrainData = data;
        new GameObject("Objects").transform.SetParent(gameObject.transform);
        return terrain;
    }

    private static GameObject MakeChild(Transform parent, string name, Vector3 position)
    {
        GameObject gameObject = new GameObject(name);
        gameObject.transform.SetParent(parent);
        gameObject.transform.position = position;
        return gameObject;
    }

    private static GameObject MakeBox(string name, Vector3 position, Vector3 size, Transform parent = null)
    {
        GameObject gameObject = MakeChild(parent, name, position);
        gameObject.AddComponent<BoxCollider>().size = size;
        return gameObject;
    }

    private static GameObject PlaceOn(Terrain terrain, string name, Vector3 position)
    {
        return MakeChild(terrain.transform.GetChild(0), name, position);
    }

    private static RoadPoint MakePoint(Transform parent, string name, Vector3 position)
    {
        RoadPoint point = MakeChild(parent, name, position).AddComponent<RoadPoint>();
        point.connections = new RoadPoint[0];
        return point;
    }

    private static string UseDataFolder()
    {
        System.Environment.SetEnvironmentVariable("UNITY_DATA_PATH", Path.Combine(Application.persistentDataPath, "Data"));
        return Application.dataPath;
    }

    private static int PngWidth(string file)
    {
        byte[] bytes = File.ReadAllBytes(file);
        Assert.Equal(new byte[] { 0x89, 0x50, 0x4E, 0x47 }, bytes.Take(4));
        return (bytes[16] << 24) | (bytes[17] << 16) | (bytes[18] << 8) | bytes[19];
    }

    /// <summary>Sets a private serialized field, as the inspector does.</summary>
    private static void SetField(object target, string field, object value)
    {
        FieldOf(target.GetType(), field).SetValue(target, value);
    }

    private static object GetField(object target, string field)
    {
        return FieldOf(target.GetType(), field).GetValue(target);
    }

    /// <summary>A value that a material or property block holds, read as the engine's GetFloat/GetFloatArray/GetVectorArray would.</summary>
    private static T ShaderValue<T>(object holder, string property, string kind)
    {
        object properties = GetField(holder, "m_properties");
        object entry = properties.GetType().GetMethod("Find").Invoke(properties, new object[] { property });
        Assert.NotNull(entry);
        return (T)entry.GetType().GetField(kind).GetValue(entry);
    }

    private static FieldInfo FieldOf(System.Type type, string field)
    {
        for (System.Type current = type; current != null; current = current.BaseType)
        {
            FieldInfo info = current.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (info != null)
            {
                return info;
            }
        }
        throw new System.MissingFieldException(type.Name, field);
    }
}
