using HERO.Net;
using HERO.Net.Master;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.SceneManagement;
using UnityEngine.Timeline;
using Xunit;

namespace HERO.Tests
{
    public class BattleTests
    {
        static int s_syncID = 100;

        /// <summary>Master data loaded, and a local Photon room with the views the stage layout holds.</summary>
        static void Battlefield()
        {
            TestHost.BootIntoOfflineRoom();
            PhotonViews();
            PhotonView_Player.PlayerID = 1;
        }

        static GameObject PhotonViews()
        {
            var views = new GameObject("PhotonViews");
            views.AddComponent<PhotonView>();
            views.AddComponent<PhotonView_Player>();
            views.AddComponent<PhotonView_Character>();
            views.AddComponent<PhotonView_Room>();
            return views;
        }

        /// <summary>A character on the field, built as the stage builds one from its data (stats from enemy row 1).</summary>
        static StageCharacter Spawn(int team, int attr, int atk = 100, int def = 100, int hit = 1, int luk = 1)
        {
            var sync = new SyncData_Character(++s_syncID, new CharacterData(1, 1));
            sync.Team = team;
            sync.Mode = team == 1 ? 2 : 1;
            sync.Attr = attr;
            sync.atk = atk;
            sync.def = def;
            sync.hit = hit;
            sync.avo = 1;
            sync.luk = luk;
            sync.hp = 100000;
            sync.HP = sync.HPMax;
            PhotonView_Character.CharacterList[sync.SyncID] = sync;
            var model = new GameObject("Character" + sync.SyncID);
            new GameObject("LookAt").transform.SetParent(model.transform, false);
            sync.UpdateCharacterCtrl(model.AddComponent<CharacterController>());
            return sync.StageCharacter;
        }

        /// <summary>A player-side attacker swinging its first combo (skill 101: normal attack, power 110).</summary>
        static StageCharacter Attacker(int attr, int matched = 0)
        {
            // Hit and luck against the defender's leave no chance to avoid, guard or crit.
            var attacker = Spawn(1, attr, hit: 1000000);
            var skill = new SkillData(101, 1);
            skill.UpdateAttr(attr);
            attacker.CharacterSync.SetComboSkillData(1, skill);
            attacker.CharacterSync.SetAttrMatchedCount(attr, matched);
            attacker.AttackSkillSync = attacker.CharacterSync.GetComboSkillSync(1);
            return attacker;
        }

        /// <summary>
        /// A character's model prefab (an asset): a body, the idle sequence "0000", one attack sequence per combo motion
        /// code spawning the hitbox prefab (an asset: a loaded placeholder), and the down and death sequences.
        /// </summary>
        static GameObject Prefab(string path)
        {
            var model = Resources.Load<GameObject>(path);
            if (model.GetComponent<CharacterController>() != null)
            {
                return model;
            }
            new GameObject("LookAt").transform.SetParent(model.transform, false);
            new GameObject("Character", typeof(Animator)).transform.SetParent(model.transform, false);
            model.AddComponent<CapsuleCollider>();
            model.AddComponent<Rigidbody>();
            var hitbox = Resources.Load<GameObject>("Effect/hitbox");
            if (hitbox.GetComponent<CharacterAttack>() == null)
            {
                hitbox.AddComponent<CharacterAttack>();
                // Reaching a normal attack's range (1.6) past the body.
                var reach = hitbox.AddComponent<CapsuleCollider>();
                reach.isTrigger = true;
                reach.radius = 2.1f;
            }
            foreach (string motion in new[] { "0000", "1000", "1001", "1002", "1003", "1004", "1005", "2006", "2007", "death" })
            {
                var track = new CharacterAttackTrack();
                if (motion[0] == '1')
                {
                    track.m_clips.Add(new TimelineClip { asset = new CharacterAttackClip { attackObject = hitbox }, duration = 0.2 });
                }
                var timeline = new TimelineAsset();
                timeline.m_tracks.Add(track);
                var director = new GameObject(motion).AddComponent<PlayableDirector>();
                director.transform.SetParent(model.transform, false);
                director.playableAsset = timeline;
            }
            model.AddComponent<CharacterController>();
            return model;
        }

        /// <summary>A character from its data on the field, its model instantiated from its prefab.</summary>
        static StageCharacter Fighter(CharacterData data, int team, float x)
        {
            var sync = new SyncData_Character(++s_syncID, data);
            sync.Team = team;
            sync.Mode = team == 1 ? 2 : 1;
            PhotonView_Character.CharacterList[sync.SyncID] = sync;
            sync.Position = new Vector3(x, 0f, 0f);
            var model = (GameObject)Object.Instantiate(Prefab(data.ModelAssetPath), sync.Position, Quaternion.identity);
            sync.UpdateCharacterCtrl(model.GetComponent<CharacterController>());
            return sync.StageCharacter;
        }

        /// <summary>Runs the attacker's own per-frame update (its AI attacks with its combo skills) until the defender is hit.</summary>
        static void Fight(StageCharacter attacker, StageCharacter defender)
        {
            int full = defender.CharacterSync.HP;
            Assert.True(HERO.Player.Host.Run(20f, () =>
            {
                attacker.UpdateCharacter(Time.deltaTime);
                return defender.CharacterSync.HP < full;
            }));
            Assert.Equal(attacker.AttackSkillSync.SkillData.PlayableName, attacker.CharacterController.CurrentPlayable.name);
            // A hit, even a critical one, takes a part of a full bar.
            Assert.InRange((int)defender.CharacterSync.HP, 1, full - 1);
        }

        // The team leader against Main_0001's enemy at its quest's level (2), both with the data's stats, each hit once.
        [Fact]
        public void AIAttackPlaysItsComboSkillsMotionAndTheHitTakesPartOfTheDataHPFromPlayerAndFromEnemy()
        {
            Battlefield();
            TestHost.LoadAssets();
            var player = Fighter(HERONetwork.TeamInfo.GetDataFromMain().GetCharacterDataFromPosition(1), 1, 0f);
            var enemy = Fighter(new CharacterData(1, 2), 30000, 0.8f);

            Fight(player, enemy);
            Fight(enemy, player);
        }

        // As the title starts it for a new user: the stage's script, enemy team and the three heroes all come from the data.
        [Fact]
        public void BattleTutorialsHeroesFromTheDataClearItsWavesAndTheStageEndsTheTutorial()
        {
            TestHost.BootAndLogin();
            AssetBundleManager.LoadRequestAll();
            Assert.True(HERO.Player.Host.Run(60f, () => AssetBundleManager.IsDownload));
            // Each downloaded character bundle holds its model prefab.
            EngineLoop.AssetProvider = (path, type) => path.StartsWith("assets/character_") ? Prefab(path.Substring(7)) : null;
            // The Stage scene's layout: the Photon views, the stage's managers and the field with each wave's points.
            SceneManager.sceneLoaded += (scene, mode) =>
            {
                if (scene.name != "Stage") { return; }
                PhotonViews().AddComponent<PhotonView_Stage>();
                new GameObject("StageManager").AddComponent<StageManager>();
                new GameObject("StageTimeScaleManager").AddComponent<StageTimeScaleManager>();
                var field = new GameObject("Field").AddComponent<FieldManager>();
                for (int wave = 1; wave <= 2; wave++)
                {
                    var points = new GameObject("Wave" + wave).AddComponent<FieldWave>();
                    points.transform.SetParent(field.transform, false);
                    for (int i = 1; i <= 3; i++)
                    {
                        foreach (string side in new[] { "Player", "Enemy" })
                        {
                            var point = new GameObject(side + i).AddComponent<FieldPoint>();
                            point.transform.SetParent(points.transform, false);
                            point.transform.position = new Vector3(side == "Player" ? 0f : 3f, 0f, 2f * i);
                        }
                    }
                }
            };

            bool ended = false;
            TutorialManager.Play(Tutorial.Battle, () => ended = true);

            Assert.True(HERO.Player.Host.Run(300f, () => StageManager.IsClear));
            for (int i = 1; i <= 3; i++)
            {
                var hero = PhotonView_Character.GetCharacterDataFromTeamPosition(i);
                Assert.NotEmpty(hero.Name);
                Assert.True(hero.HPMax > 1);
                Assert.NotNull(hero.GetComboSkillSync(1));
            }
            Assert.True(HERO.Player.Host.Run(30f, () => TutorialManager.GetFlag("StageFinish")));
            Assert.True(HERO.Player.Host.Run(30f, () => ended));
        }

        [Fact]
        public void QuestStartSendsBattleStartAndOpensTheStageInALocalRoom()
        {
            TestHost.BootAndLogin();
            Assert.True(TestHost.Send(new ReqQuestInfo()));
            lock (TestHost.Served) { TestHost.Served.Clear(); }

            SceneLoader_Stage.Load(10, 10000101, 1);

            Assert.True(HERO.Player.Host.Run(30f, () => SceneManager.GetSceneByName("Stage").isLoaded));
            lock (TestHost.Served) { Assert.Contains("/Quest/battleStart", TestHost.Served); }
            Assert.True(PhotonNetwork.offlineMode);
            Assert.True(PhotonNetwork.inRoom);
            Assert.Equal(HERONetwork.UserData.UserId, PhotonNetwork.player.NickName);
            var loader = SceneLoader.GetLoader<SceneLoader_Stage>();
            Assert.Equal("Main_0001", loader.GetString("StageText"));
            Assert.Equal(1001, loader.GetInt("EnemyTeam"));
        }

        // Defender attr 1: weak to attr 3, strong against attr 2, neutral to attr 4.
        // Base: 1.1 * (100*100)^2 / (100*100 + 100*100) = 5500, with +-1% random power.
        [Theory]
        [InlineData(4, 1, 5500)]    // neutral
        [InlineData(3, 1, 6050)]    // weak: +10% per matched attribute of the attacker
        [InlineData(2, 1, 4675)]    // strong: -15%
        public void HitTakesHPByTheDamageFormulaAndAttributeRelation(int skillAttr, int matched, int expected)
        {
            Battlefield();
            var attacker = Attacker(skillAttr, matched);
            var defender = Spawn(30000, 1, luk: 1000000);

            defender.Damage(attacker);

            int lost = 100000 - (int)defender.CharacterSync.HP;
            Assert.InRange(lost, expected * 99 / 100, expected * 101 / 100);
            Assert.Equal(0.1f, attacker.CharacterSync.PlusUltra, 3);
        }

        [Theory]
        [InlineData("dead")]
        [InlineData("team")]
        [InlineData("invincible")]
        public void HitIsIgnoredOnTheDeadOnTeammatesAndWhileInvincible(string state)
        {
            Battlefield();
            var attacker = Attacker(4);
            var defender = Spawn(state == "team" ? 1 : 30000, 1, luk: 1000000);
            if (state == "dead")
            {
                defender.CharacterSync.HP = 0;
            }
            if (state == "invincible")
            {
                defender.IsInvincible = true;
            }
            int before = defender.CharacterSync.HP;

            defender.Damage(attacker);

            Assert.Equal(before, (int)defender.CharacterSync.HP);
            // A landed hit also fills the attacker's plus ultra gauge.
            Assert.Equal(0f, attacker.CharacterSync.PlusUltra);
        }

        [Theory]
        [InlineData(0, true)]
        [InlineData(100, false)]
        public void AilmentLandsUnlessTheTargetResistsIt(int resistance, bool lands)
        {
            Battlefield();
            var attacker = Attacker(4);
            var defender = Spawn(30000, 1);
            // Resistance to floating (2101) is effect type 6101.
            defender.CharacterSync.AddPassiveSkillData(new SyncData_PassiveSkill(6101, resistance));
            // Floating on hit, 100% chance, for 3 seconds.
            var floating = new SyncData_PassiveSkill((int)SkillEffectType.Floating, 0f, 3f);
            floating.TargetType = 3;
            floating.ActivateType = 20;
            floating.ActivateValue = 100f;

            StageSkillManager.Activate(floating, StageSkillManager.GetTargetList(floating.TargetType, attacker.CharacterSync, defender.CharacterSync));

            Assert.Equal(lands, defender.CharacterSync.IsPassiveSkill((int)EffectType.StopFly));
            Assert.Equal(!lands, defender.IsAvailableAvoid);
        }

        // Skill 202: special move (kind 2) costing 50 SP. Effect 8101 cuts SP costs by a percentage.
        [Theory]
        [InlineData(60, 0, true, 10)]
        [InlineData(40, 0, false, 40)]
        [InlineData(40, 50, true, 15)]
        public void SpecialMoveFiresOnlyWithEnoughSPAndSpendsIt(int sp, int costCut, bool fires, int spLeft)
        {
            Battlefield();
            var chara = Spawn(1, 4);
            chara.CharacterSync.sp = 100;
            chara.CharacterSync.SP = sp;
            if (costCut > 0)
            {
                chara.CharacterSync.AddPassiveSkillData(new SyncData_PassiveSkill(8101, costCut));
            }
            chara.CharacterSync.SetSpecialMoveSkillData(1, new SkillData(202, 1));

            Assert.Equal(fires, chara.AttackSpecialMove(1));

            Assert.Equal(spLeft, (int)chara.CharacterSync.SP);
            Assert.Equal(fires, chara.AttackSkillSync == chara.CharacterSync.GetSpecialMoveSkillSync(1));
        }
    }
}
