/*
 * Runs one turn-based fight between the player's avatar, taken from the raid data, and a set of
 * monster avatars and floor items, and reports each change through events for the view to draw.
 * Init must run before Start: it builds the collections and hooks the avatar's poison event, and
 * Start then spawns the opening monsters and sends the first bars. Player input arrives through
 * ActionOnPanel, the two reloads and TryUsedPerk; an input that goes through in the first three
 * then runs GameTurn, where each living monster acts and its requests to resurrect, mutate or
 * spawn are queued and applied after the loop. Monsters and items take ids from one shared
 * counter, so a panel id names either an item or a monster. The fight ends once no monsters,
 * corpses included, and no items remain.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Random = UnityEngine.Random;

namespace AlvoRo.BusinessLogic
{
    public class Battle
    {
        #region events

        /// <summary>
        /// Each event starts with an empty handler, so it can be raised without a null check even
        /// when nothing has subscribed.
        /// </summary>
        public event Action OnBattleEnded = () => { };

        public event Action<int, Monster.MnType> OnMonsterAdded = (a, b) => { };
        public event Action<int>                 OnMonsterRemoved = a => { };
        public event Action<int>                 OnCorpseRemoved = a => { };
        public event Action<int, int, bool, bool> OnMonsterAttacked = (a, b, c, d) => { };
        public event Action<int, int, int>       OnMonsterHealthUpdated = (a, b, c) => { };
        public event Action<int, int, int>       OnMonsterWhiteBarUpdated = (a, b, c) => { };
        public event Action<int>                 OnMonsterTurnedIntoCorpse = a => { };
        public event Action<int, IngameItem.ItType> OnItemAdded = (a, b) => { };
        public event Action<int, IngameItem.ItType> OnItemTurnToMoney = (a, b) => { };
        public event Action<int, IngameItem.ItType> OnMonsterTurnToMoney = (a, b) => { };
        public event Action<int, IngameItem.ItType> OnItemGainedAndRemoved = (a, b) => { };

        public event Action<int, int, bool>      OnPlayerHealthUpdated = (a, b, c) => { };
        public event Action<int, int>            OnPlayerWhiteBarUpdated = (a, b) => { };
        public event Action<int, int>            OnPlayerCritAttacked = (a, b) => { };
        public event Action<int>                 OnPlayerMissed = a => { };
        public event Action<Weapon.WpType>       OnPlayerAttacked = a => { };
        public event Action                      OnPlayerDied = () => { };
        public event Action<int, int>            OnPlayerPoisonLevelChanged = (a, b) => { };

        public event Action<int>                   OnMonsterHealed = a => { };
        public event Action<int>                   OnMonsterStoleLife = a => { };
        public event Action<int>                   OnMonsterRessurected = a => { };
        public event Action<int, Monster.AbilityType> OnMonsterUseAbility = (a, b) => { };
        public event Action<int, Monster.MnType> OnMonsterMutatedToSecondShell = (a, b) => { };

        public event Action OnPlayerEmptyAttacked = () => { };
        public event Action OnSkillCooldownUpdated = () => { };
        public event Action OnFreezePlayerWeapon = () => { };
        public event Action<int> OnAllAbilitiesRemoved = a => { };
        public event Action<int, bool> OnMonsterFreezed = (a, b) => { };
        #endregion

        /// <summary>
        /// Shared id source for monsters and items; it starts at 0 and goes up by one after each
        /// spawn.
        /// </summary>
        private int entityIdCounter;

        /// <summary>
        /// Holds living monsters and also corpses: a monster that dies with a corpse stays here
        /// until it is looted or turned into money.
        /// </summary>
        private List<MonsterAvatar>                monsters;
        /// <summary>
        /// Floor items keyed by entity id, which never clashes with a monster id because both come
        /// from the same counter.
        /// </summary>
        private Dictionary<int, IngameItem.ItType> items;

        /// <summary>
        /// Ids of dead monsters still held in monsters; a panel action on one of these loots it
        /// instead of attacking.
        /// </summary>
        private List<int>             monsterCorpses;
        /// <summary>
        /// Filled by MonsterRessurectAllie while monsters act, cleared at the start of each
        /// GameTurn and applied after all turns.
        /// </summary>
        private List<int>             monstersToRessurect;
        /// <summary>
        /// Not cleared at the start of GameTurn, so an id added between turns waits for the next
        /// one; ids of monsters that leave the fight are removed from it.
        /// </summary>
        private List<int>             monstersToMutate;
        /// <summary>
        /// Minion types requested during monster turns, spawned after the turn loop.
        /// </summary>
        private List<Monster.MnType>  monstersToSpawn;
        
        private RaidData raidData;

        /// <summary>
        /// Leaves every collection null, so Init has to be called before any other method.
        /// </summary>
        public Battle()
        {
        }

        /// <summary>
        /// A new call resets all lists but not entityIdCounter, so ids keep rising across battles.
        /// </summary>
        public void Init(RaidData data)
        {
            raidData = data;

            monsters = new List<MonsterAvatar>();
            monsterCorpses = new List<int>();
            monstersToRessurect = new List<int>();
            monstersToMutate = new List<int>();
            monstersToSpawn = new List<Monster.MnType>();
            items = new Dictionary<int, IngameItem.ItType>();
            
            raidData.CurrentAvatar.OnPoisonLevelIncreased += OnPlayerPoisonLevelIncreased;
        }

        /// <summary>
        /// Spawns the monsters in list order with consecutive ids, then sends player health, a zero
        /// poison level, the white bars and the cooldown so the view starts in step.
        /// </summary>
        public void Start(List<Monster.MnType> startMonsters)
        {
            foreach (var m in startMonsters)
            {
                SpawnMonster(m);
            }

            OnPlayerHealthUpdated(raidData.CurrentAvatar.CurrentHealth, raidData.CurrentAvatar.MaxHealth, false);
            OnPlayerPoisonLevelChanged(0, raidData.CurrentAvatar.MaxHealth);
            UpdateWhiteBars();
            OnSkillCooldownUpdated();
        }

        public void SpawnRandomItem()
        {
            // The item type comes from the current location's drop table.
            var itemType = DropManager<IngameItem.ItType>.GenerateDrop(raidData.CurrentLocation.ItemsOnMap);

            items.Add(entityIdCounter, itemType);
            // The post-increment hands the event the same id the item was stored under: with the
            // counter at 5, the item is keyed 5, the event reports 5 and the counter becomes 6.
            OnItemAdded(entityIdCounter++, itemType);
        }

        private void SpawnMonster(Monster.MnType monster)
        {   
            var avatar = new MonsterAvatar(entityIdCounter, monster, raidData);
            // The avatar gets the player's avatar and the shared monsters list itself, not a copy.
            avatar.Init(raidData.CurrentAvatar, monsters);
            monsters.Add(avatar);
            // These nine handlers are removed again in RemoveCorpse, RemoveMonster and the Trooper
            // perk, so a handler added here has to be removed in all three.
            avatar.OnLifeStolen += MonsterStoleLife;
            avatar.OnNeedRessurect += MonsterRessurectAllie;
            avatar.OnHealthIncreased += MonsterHealed;
            avatar.OnAbilityUsed += MonsterUsedAbility;
            avatar.OnNeedSpawnMinion += MonsterNeedSpawnMinion;
            avatar.OnMutatedToSecondShell += MonsterMutated;
            avatar.OnFreezePlayerWeapon += MonsterFreezeWeapon;
            avatar.OnAllAbilitiesRemoved += MonsterLoseAbilities;
            avatar.OnFreezed += MonsterFreezed;
            
            OnMonsterAdded(entityIdCounter++, monster);
        }

        /// <summary>
        /// Forwards the avatar's poison changes to the view, dropping the avatar id.
        /// </summary>
        private void OnPlayerPoisonLevelIncreased(int id, int poisonLevel, int maxHealth)
        {
            OnPlayerPoisonLevelChanged(poisonLevel, maxHealth);
        }

        /// <summary>
        /// Does not check CanUsePerk, so callers must; the cooldown is reset before the effect, and
        /// no GameTurn follows, so a perk gives the monsters no turn.
        /// </summary>
        public void TryUsedPerk()
        {
            raidData.RestoreCooldown();
            OnSkillCooldownUpdated();
            
            switch (raidData.CurrentMerc.Type)
            {
                case Mercenarie.MercType.Medic:
                    // IncreaseHealth clamps at MaxHealth, so adding the full MaxHealth fills the
                    // bar from any current value.
                    raidData.CurrentAvatar.IncreaseHealth(raidData.CurrentAvatar.MaxHealth);
                    raidData.CurrentAvatar.RestoreToxicLevel();
                    OnPlayerHealthUpdated(raidData.CurrentAvatar.CurrentHealth, raidData.CurrentAvatar.MaxHealth, true);
                    break;
                case Mercenarie.MercType.Scout:
                    // The integer Random.Range excludes its upper bound, so this spawns one or two
                    // items.
                    var itemsAmount = Random.Range(1, 3);
                    for (var i = 0; i < itemsAmount; i++)
                    {
                        SpawnRandomItem();
                    }
                    break;
                case Mercenarie.MercType.DeltaScout:
                    var aliveMonsters = new List<MonsterAvatar>();
                    foreach(var m in monsters)
                        if(m.IsAlive)
                            aliveMonsters.Add(m);
                    
                    // Random.Range over an empty list would fail here, so this needs at least one
                    // living monster, which CanUsePerk checks by comparing corpse and monster
                    // counts.
                    aliveMonsters[Random.Range(0, aliveMonsters.Count)].RemoveAllAbilities();
                    break;
                case Mercenarie.MercType.Commandos:
                    foreach(var m in monsters)
                        if(m.IsAlive)
                            m.Freeze(2);
                    break;
                case Mercenarie.MercType.HellStriker:
                    // Iterates a copy because a kill without a corpse removes the monster from
                    // monsters during the loop.
                    foreach (var m in monsters.ToList())
                        if(m.IsAlive)
                            AttackMonster(m.Id, 10, true);
                    break;
                case Mercenarie.MercType.Deltasquad:
                    // Each living monster turns into a random type, and the view gets the new type
                    // and health.
                    foreach (var m in monsters)
                        if (m.IsAlive)
                        {
                            m.Mutate(Singleton<Monsters>.Instance.GetRandomMonster());
                            OnMonsterMutatedToSecondShell(m.Id, m.MonsterType);
                            OnMonsterHealthUpdated(m.Id, m.CurrentHealth, m.MaxHealth);
                        }
                    break;
                case Mercenarie.MercType.Sniper:
                    var availableMonsters = new List<MonsterAvatar>();
                    foreach (var m in monsters)
                        if(m.IsAlive)
                            availableMonsters.Add(m);

                    // Deals a fixed 30 damage as a crit to one living monster picked at random.
                    AttackMonster(availableMonsters[Random.Range(0, availableMonsters.Count)].Id, 30, true);
                    break;
                case Mercenarie.MercType.Trooper:
                    // New values are gathered first and written after the loop, so the dictionary
                    // is not changed while it is enumerated.
                    var newItems = new Dictionary<int, IngameItem.ItType>();
                    
                    foreach (var item in items)
                    {
                        newItems.Add(item.Key, IngameItem.ItType.CreditsMediumPack);
                        OnItemTurnToMoney(item.Key, IngameItem.ItType.CreditsMediumPack);
                    }
                    
                    foreach (var item in newItems)
                        items[item.Key] = item.Value;
                    
                    // Each corpse becomes a credits item under its own id, loses its handlers and
                    // its pending mutation, and leaves monsters.
                    foreach (var corpse in monsterCorpses)
                    {
                        var monster = monsters.First(m => m.Id == corpse);
                        monster.OnLifeStolen -= MonsterStoleLife;
                        monster.OnNeedRessurect -= MonsterRessurectAllie;
                        monster.OnHealthIncreased -= MonsterHealed;
                        monster.OnAbilityUsed -= MonsterUsedAbility;
                        monster.OnNeedSpawnMinion -= MonsterNeedSpawnMinion;
                        monster.OnMutatedToSecondShell -= MonsterMutated;
                        monster.OnFreezePlayerWeapon -= MonsterFreezeWeapon;
                        monster.OnAllAbilitiesRemoved -= MonsterLoseAbilities;
                        monster.OnFreezed -= MonsterFreezed;

                        items.Add(corpse, IngameItem.ItType.CreditsMediumPack);
                        monstersToMutate.Remove(corpse);
                        
                        OnMonsterTurnToMoney(corpse, IngameItem.ItType.CreditsMediumPack);
                        
                        monsters.Remove(monster);
                    }
                    monsterCorpses.Clear();
                    break;
            }
            
            UpdateWhiteBars();
        }

        /// <summary>
        /// Any remaining cooldown blocks every perk; past that, Scout and Medic are always usable
        /// and Trooper needs a corpse or an item.
        /// </summary>
        public bool CanUsePerk()
        {
            if (raidData.CurrentSkillCooldown > 0)
                return false;
            
            switch (raidData.CurrentMerc.Type)
            {
                case Mercenarie.MercType.Scout:
                case Mercenarie.MercType.Medic:
                    return true;
                case Mercenarie.MercType.Trooper:
                    return monsterCorpses.Count > 0 || items.Count > 0;
                case Mercenarie.MercType.Commandos:
                case Mercenarie.MercType.HellStriker:
                case Mercenarie.MercType.Deltasquad:
                case Mercenarie.MercType.DeltaScout:
                case Mercenarie.MercType.Sniper:
                    // Needs a monster that is not a corpse: three monsters of which three are
                    // corpses gives false.
                    return monsters.Count > 0 && !(monsterCorpses.Count == monsters.Count);
            }

            return true;
        }

        /// <summary>
        /// The id must name an existing item or monster; a dead player's input is ignored.
        /// </summary>
        public void ActionOnPanel(int id)
        {
            if (!raidData.CurrentAvatar.IsAlive)
                return;
            
            if (items.ContainsKey(id))
                TakeItem(id);
            else
            {
                // Firing with no ammo or using a frozen weapon spends no turn; a frozen weapon
                // also blocks looting a corpse, while an empty magazine does not.
                if ((!raidData.CurrentAvatar.HasAmmoToAttack && !monsterCorpses.Contains(id)) || raidData.IsFreezedCurrentWeapon())
                {
                    OnPlayerEmptyAttacked();
                    return;
                }
                else
                {
                    if (monsterCorpses.Contains(id))
                    {
                        var monster = monsters.First(m => m.Id == id);
                        
                        RemoveCorpse(monster);

                        // Range gives 0 to 99, and 41 to 99 pass, so a looted corpse drops an item
                        // 59 times in 100.
                        if (UnityEngine.Random.Range(0, 100) > 40)
                        {
                            SpawnRandomItem();
                        }

                        if (IsBattleEnded())
                            OnBattleEnded();
                    }
                    else
                        Attack(id);
                }
            }

            // Runs after taking an item, looting or attacking, including when the battle has just
            // ended.
            GameTurn();
        }

        public bool ReloadWeapon()
        {
            // Returns false without spending a turn when the player is dead, the inventory holds
            // none of the weapon's ammo type or the weapon never needs ammo.
            if (!raidData.CurrentAvatar.IsAlive)
                return false;
            
            var ammoToReload = Singleton<GlobalInventory>.Instance.GetAmmo(raidData.CurrentAvatar.CurrentWeapon.AmmoType);
            if (ammoToReload == 0 || raidData.CurrentAvatar.CurrentWeapon.EndlessAmmo)
                return false;
            
            raidData.CurrentAvatar.ReloadCurrentWeapon();
            GameTurn();
            return true;
        }

        /// <summary>
        /// Reload paid by a video: the magazine is refilled even with no stock left, and it spends
        /// a turn like ReloadWeapon.
        /// </summary>
        public bool AdsReloadWeapon()
        {
            if (!raidData.CurrentAvatar.IsAlive || raidData.CurrentAvatar.CurrentWeapon.EndlessAmmo)
                return false;

            raidData.CurrentAvatar.ReloadCurrentWeapon(true);
            GameTurn();
            return true;
        }

        /// <summary>
        /// Toxic level is cleared first, since IsAlive also compares health with it.
        /// </summary>
        public void RestoreAfterSecondLife()
        {
            raidData.CurrentAvatar.RestoreToxicLevel();
            // Health is at or below zero here, so the gain is counted from it up to full health.
            raidData.CurrentAvatar.IncreaseHealth(raidData.CurrentAvatar.MaxHealth - raidData.CurrentAvatar.CurrentHealth);
            OnPlayerHealthUpdated(raidData.CurrentAvatar.CurrentHealth, raidData.CurrentAvatar.MaxHealth, true);
            // Refreshes the bars because the player's white bar is capped by current health.
            UpdateWhiteBars();
        }

        public void PlayerDiedAfterSecondLife()
        {
            // Raises the event directly, without the alive check GameTurn makes.
            OnPlayerDied();
        }

        /// <summary>
        /// Every side effect monsters request during Turn is queued and applied after the loop,
        /// because adding a minion to monsters while it is enumerated would throw.
        /// </summary>
        private void GameTurn()
        {
            monstersToRessurect.Clear();
            monstersToSpawn.Clear();

            foreach (var m in monsters)
                if(m.IsAlive)
                    m.Turn();
            
            foreach (var monsterId in monstersToRessurect)
            {
                var monster = monsters.First(m => m.Id == monsterId);
                
                // Dropped from the pending mutations so a resurrected monster is not also mutated
                // this turn.
                monstersToMutate.Remove(monster.Id);
                monster.Ressurect();
                monsterCorpses.Remove(monster.Id);
                // The kill counted when it died is taken back; the mutation branch does the same.
                raidData.DecreaseMonsterKills();
                    
                OnMonsterRessurected(monster.Id);
                OnMonsterHealthUpdated(monster.Id, monster.CurrentHealth, monster.MaxHealth);
            }

            foreach (var monsterId in monstersToMutate)
            {
                var monster = monsters.First(m => m.Id == monsterId);

                monster.DoDoubleShell();
                monsterCorpses.Remove(monster.Id);
                raidData.DecreaseMonsterKills();
                OnMonsterMutatedToSecondShell(monster.Id, monster.MonsterType);
                OnMonsterHealthUpdated(monster.Id, monster.CurrentHealth, monster.MaxHealth);
            }
            
            monstersToMutate.Clear();
            
            // Minions are spawned only now, and the raid's monster count rises by their number.
            foreach(var m in monstersToSpawn)
                SpawnMonster(m);
            raidData.IncreaseMonsterCount(monstersToSpawn.Count);
            
            UpdateWhiteBars();
            // The perk cooldown drops once per turn.
            raidData.DecreaseCoolDown();
            OnSkillCooldownUpdated();

            // Death from the monsters' attacks is reported after all updates have gone out.
            if (!raidData.CurrentAvatar.IsAlive)
                OnPlayerDied();
        }

        /// <summary>
        /// Sends each living monster's health and its preview of the player's next hit, based on
        /// the player's damage and ammo type, then the player's preview of damage to come.
        /// </summary>
        public void UpdateWhiteBars()
        {
            var damage = raidData.CurrentAvatar.Damage;
            var monstersDamage = 0;
            
            foreach (var m in monsters)
            {
                if (m.IsAlive)
                {
                    // Attackers with poisonous hits are left out of the sum.
                    if (!m.HasPoisonousAttacks)
                        monstersDamage += m.Damage;

                    OnMonsterHealthUpdated(m.Id, m.CurrentHealth, m.MaxHealth);
                    OnMonsterWhiteBarUpdated(m.Id, m.GetWhiteBarDamage(damage, raidData.CurrentAvatar.CurrentWeapon.AmmoType), m.MaxHealth);
                }
            }
            
            OnPlayerHealthUpdated(raidData.CurrentAvatar.CurrentHealth, raidData.CurrentAvatar.MaxHealth, false);
            // Capped at current health: monsters dealing 4 and 7 against 9 health show 9, not 11.
            OnPlayerWhiteBarUpdated(Mathf.Min(monstersDamage, raidData.CurrentAvatar.CurrentHealth), raidData.CurrentAvatar.MaxHealth);
        }

        /// <summary>
        /// Throws if the id is not an item; spends no turn itself, the caller does.
        /// </summary>
        public void TakeItem(int id)
        {
            var itemType = items[id];

            var ingItem = Singleton<Items>.Instance.GetAll().First(i => i.Type == itemType);
            var kind = IngameItem.GetItemKind(itemType);
            
            // Removed before the end check below, so taking the last item can end the battle.
            items.Remove(id);

            raidData.CurrentAvatar.TakeItem(kind, ingItem);
                
            OnItemGainedAndRemoved(id, itemType);

            if (IsBattleEnded())
                OnBattleEnded();
        }

        private void Attack(int id)
        {
            // One crit roll and one round of ammo per shot, shared by every target hit.
            var isCrit = raidData.CurrentAvatar.IsCrit();
            raidData.CurrentAvatar.SpendAmmo();

            switch (raidData.CurrentAvatar.CurrentWeapon.Cover)
            {
                case Weapon.CoverType.Single:
                    AttackMonster(id, isCrit);
                    break;
                case Weapon.CoverType.Area:
                    // Area hits every living monster, whichever id was clicked; the list is built
                    // first because kills can remove monsters.
                    var avaliableMonsters = new List<MonsterAvatar>();
                    foreach (var m in monsters)
                        if(m.IsAlive)
                            avaliableMonsters.Add(m);

                    foreach (var m in avaliableMonsters)
                        AttackMonster(m.Id, isCrit);
                    break;
                case Weapon.CoverType.ThreeTargets:
                    var availableMonsters = new List<MonsterAvatar>();
                    foreach (var m in monsters)
                        if(m.IsAlive)
                            availableMonsters.Add(m);
                    
                    // Random living monsters are dropped until three remain, so the clicked
                    // monster may not be hit.
                    while (availableMonsters.Count > 3)
                    {
                        availableMonsters.RemoveAt(Random.Range(0, availableMonsters.Count));
                    }
                    
                    foreach(var m in availableMonsters)
                        AttackMonster(m.Id, isCrit);
                    break;
            }
        }

        private void AttackMonster(int id, bool isCrit)
        {
            var monsterAvatar = monsters.First(m => m.Id == id);
            // The miss roll is made per target and takes the monster's jinked state.
            var isMiss = raidData.CurrentAvatar.IsMissed(monsterAvatar.IsJinked());

            // Damage for the event is worked out before Attacked applies it.
            OnMonsterAttacked(monsterAvatar.Id, monsterAvatar.GetActualDamage(raidData.CurrentAvatar, isCrit, isMiss), isCrit, isMiss);
            
            // A miss halves the damage and raises OnPlayerMissed instead of the crit event.
            if (isMiss)
                OnPlayerMissed(id);
            else if (isCrit)
                OnPlayerCritAttacked(id, raidData.CurrentAvatar.CritDamage);

            monsterAvatar.Attacked(raidData.CurrentAvatar, isCrit, isMiss);
            
            // Raised once per target, so an area shot raises it for every monster hit.
            OnPlayerAttacked(raidData.CurrentAvatar.CurrentWeapon.Type);
            
            OnMonsterHealthUpdated(monsterAvatar.Id, monsterAvatar.CurrentHealth, monsterAvatar.MaxHealth);
            
            if (!monsterAvatar.IsAlive)
            {
                // A dead monster with a corpse stays in monsters as a corpse; one without is
                // removed, which can end the battle.
                RegisterKill(monsterAvatar);

                if (monsterAvatar.HasCorpse)
                {
                    OnMonsterTurnedIntoCorpse(monsterAvatar.Id);
                    monsterCorpses.Add(monsterAvatar.Id);
                }
                else
                {
                    RemoveMonster(monsterAvatar);
                }
            }
        }
        
        /// <summary>
        /// Perk damage: a fixed amount with no miss roll, no ammo spent and no OnPlayerAttacked.
        /// </summary>
        private void AttackMonster(int id, int damage, bool isCrit)
        {
            var monsterAvatar = monsters.First(m => m.Id == id);

            OnMonsterAttacked(monsterAvatar.Id, damage, isCrit, false);

            if (isCrit)
                OnPlayerCritAttacked(id, damage);
                
            monsterAvatar.Attacked(damage);
                
            OnMonsterHealthUpdated(monsterAvatar.Id, monsterAvatar.CurrentHealth, monsterAvatar.MaxHealth);
                
            if (!monsterAvatar.IsAlive)
            {
                RegisterKill(monsterAvatar);

                if (monsterAvatar.HasCorpse)
                {
                    OnMonsterTurnedIntoCorpse(monsterAvatar.Id);
                    monsterCorpses.Add(monsterAvatar.Id);
                }
                else
                {
                    RemoveMonster(monsterAvatar);
                }
            }
        }

        /// <summary>
        /// A kill counts for the raid stats, the kill quests and the achievements, which also look
        /// at the weapon in hand and the player's health.
        /// </summary>
        private void RegisterKill(MonsterAvatar monsterAvatar)
        {
            raidData.IncreaseMonsterKills();
            Singleton<Quests>.Instance.RegisterMonsterKill(monsterAvatar.MonsterType);
            Singleton<AchievManager>.Instance.RegisterMonsterKill(Monster.GetFamily(monsterAvatar.MonsterType), Weapon.IsChaingun(raidData.CurrentAvatar.CurrentWeapon.Type));

            if (Weapon.IsShotgun(raidData.CurrentAvatar.CurrentWeapon.Type))
                Singleton<AchievManager>.Instance.RegisterShotgunKill();
            if (raidData.CurrentAvatar.IsHealthOnePercent())
                Singleton<AchievManager>.Instance.RegisterOnePercentKill();
        }

        #region monsters actions
        /// <summary>
        /// These handlers forward monster events to the view, dropping the amounts.
        /// </summary>
        private void MonsterStoleLife(int monsterId, int stoledLifeValue)
        {
            OnMonsterStoleLife(monsterId);
        }

        private void MonsterUsedAbility(int monsterId, Monster.AbilityType ability)
        {
            OnMonsterUseAbility(monsterId, ability);
        }

        private void MonsterHealed(int monsterId, int healValue)
        {
            OnMonsterHealed(monsterId);
        }

        private void MonsterRessurectAllie(int monsterId)
        {
            // The check keeps an id queued only once per turn even if several monsters ask.
            if(!monstersToRessurect.Contains(monsterId))
                monstersToRessurect.Add(monsterId);
        }

        private void MonsterNeedSpawnMinion(Monster.MnType minion)
        {
            // Not deduplicated: each request spawns one minion.
            monstersToSpawn.Add(minion);
        }

        private void MonsterMutated(int monsterId)
        {
            monstersToMutate.Add(monsterId);
        }

        private void MonsterFreezeWeapon()
        {
            OnFreezePlayerWeapon();
        }

        private void MonsterLoseAbilities(int monsterId)
        {
            OnAllAbilitiesRemoved(monsterId);
        }

        private void MonsterFreezed(int id, bool isFreezed)
        {
            OnMonsterFreezed(id, isFreezed);
        }
        
        #endregion

        /// <summary>
        /// Detaches all handlers, then drops the id from every list; the caller checks whether the
        /// battle has ended.
        /// </summary>
        private void RemoveCorpse(MonsterAvatar monster)
        {
            monster.OnLifeStolen -= MonsterStoleLife;
            monster.OnNeedRessurect -= MonsterRessurectAllie;
            monster.OnHealthIncreased -= MonsterHealed;
            monster.OnAbilityUsed -= MonsterUsedAbility;
            monster.OnNeedSpawnMinion -= MonsterNeedSpawnMinion;
            monster.OnMutatedToSecondShell -= MonsterMutated;
            monster.OnFreezePlayerWeapon -= MonsterFreezeWeapon;
            monster.OnAllAbilitiesRemoved -= MonsterLoseAbilities;
            monster.OnFreezed -= MonsterFreezed;

            monsterCorpses.Remove(monster.Id);
            monstersToMutate.Remove(monster.Id);
            monsters.Remove(monster);

            OnCorpseRemoved(monster.Id);
        }

        /// <summary>
        /// For monsters that die without a corpse; unlike RemoveCorpse it checks the end of battle
        /// itself.
        /// </summary>
        private void RemoveMonster(MonsterAvatar monster)
        {
            monster.OnLifeStolen -= MonsterStoleLife;
            monster.OnNeedRessurect -= MonsterRessurectAllie;
            monster.OnHealthIncreased -= MonsterHealed;
            monster.OnAbilityUsed -= MonsterUsedAbility;
            monster.OnNeedSpawnMinion -= MonsterNeedSpawnMinion;
            monster.OnMutatedToSecondShell -= MonsterMutated;
            monster.OnFreezePlayerWeapon -= MonsterFreezeWeapon;
            monster.OnAllAbilitiesRemoved -= MonsterLoseAbilities;
            monster.OnFreezed -= MonsterFreezed;
            
            monsters.Remove(monster);
            
            OnMonsterRemoved(monster.Id);

            if (IsBattleEnded())
                OnBattleEnded();
        }
        
        private bool IsBattleEnded()
        {
            // Corpses still count because they stay in monsters, so the fight ends only after each
            // one is looted or turned into money.
            return monsters.Count == 0 && items.Count == 0;
        }
    }
}
