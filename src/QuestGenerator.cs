/*
 * Defines quest objects and the static factories that build them from the active session's map. A
 * Quest holds its origin, its target and its gold, experience and ticket rewards. TravelQuest and
 * FetchQuest add single goals. MultiLayerQuest walks an ordered array of INTERMEDIATE_STEP objects
 * through currentStep, and its target, speaker lines and completion check come from the active
 * step until currentStep passes the last one. Quests and steps announce completion by sending
 * QUEST_COMPLETED_KEY and QUEST_PART_COMPLETED_KEY through the ObserverEngine singleton. Save and
 * Load write and read binary fields in matching order, with save-version checks, and multilayer
 * loading reads a type tag to choose each step's class before reading the step's body.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class QuestGenerator
{
    public const string QUEST_CHANNEL = "";
    /// <summary>
    /// Message identifiers sent through the ObserverEngine: Quest.Complete sends
    /// QUEST_COMPLETED_KEY and INTERMEDIATE_STEP.Complete sends QUEST_PART_COMPLETED_KEY.
    /// </summary>
    public const string QUEST_ACCEPTED_KEY = "QUEST_ACCEPTED";
    public const string QUEST_COMPLETED_KEY = "QUEST_COMPLETED";
    public const string QUEST_PART_COMPLETED_KEY = "QUEST_PART_COMPLETED";
    public const string QUEST_BUILDING_BUILT = "BUILDING_BUILT_KEY";
    public const string QUEST_ISLAND_PURCHASED = "ISLAND_PURCHASED_KEY";
    public const string QUEST_MAILBOX_BUILT = "MAILBOX_BUILT_KEY";
    public const int QUEST_POINTER_DATA_KEY = 0;
    /// <summary>
    /// GenerateFetchQuest uses this to choose the gold multiplier, the extra experience per item
    /// and the ticket count: BASIC gives 2x and 1 ticket, MEDIUM 2.25x and 2, ADVANCED 2.5x and 3.
    /// </summary>
    public enum COMPLEXITY { BASIC = 0, MEDIUM = 1, ADVANCED = 2 }
    /// <summary>
    /// Quest.Save stores this as an int. Reordering or inserting members would change how existing
    /// saves are read back.
    /// </summary>
    public enum QUEST_TYPE
    {
        NONE,
        TRAVEL,
        FETCH,
        MULTILAYER
    }

    /// <summary>
    /// Base quest that holds where it was given, its target, and its rewards. Its virtual members
    /// return empty text and the stored target, and they let the quest close at once. Subclasses
    /// replace those defaults.
    /// </summary>
    public class Quest
    {
        /// <summary>
        /// Result of CanComplete. NONE means nothing can be finished now. COMPLETE_CURRENT_STEP
        /// means only the active step of a multilayer quest can be finished. COMPLETE_FULLY means
        /// the whole quest can be closed.
        /// </summary>
        public enum COMPLETION_STATUS { NONE = 0, COMPLETE_CURRENT_STEP = 1, COMPLETE_FULLY = 2 }
        public int originIslandId; //island where the protagonist is giving out the quest 
        public int originIslandTile; //tile on which the protagonist is placed
        public int targetIslandId;//island where the reward is
        public int targetTileId;//tile target
        public int goldReward;//optional int used to save the gold possibility need to generate a reward on completion
        public int ticketReward;//tickets that are left under the boat in quests
        public int expReward;
        public QUEST_TYPE qType;
        public ResourceContainer rewards;
        /// <summary>
        /// Only Complete sets this, and Save does not write it, so a freshly loaded quest reports
        /// false from wasCompleted.
        /// </summary>
        bool isCompleted;

        /// <summary>
        /// rewards starts as null here and in Load, and nothing in this class fills it.
        /// </summary>
        public Quest(int _islandId, int _islandTileId, int _targetIslandId, int _targetTileId, int _goldReward, int _expReward, int _ticketReward, QUEST_TYPE _qType)
        {

            originIslandId = _islandId;
            originIslandTile = _islandTileId;
            ticketReward = _ticketReward;
            targetIslandId = _targetIslandId;
            targetTileId = _targetTileId;
            goldReward = _goldReward;
            expReward = _expReward;
            qType = _qType;
            rewards = null;
        }
        /// <summary>
        /// Leaves every field at its default so that Load can fill them from a save.
        /// </summary>
        public Quest() { }

        public bool wasCompleted()
        {
            return isCompleted;
        }

        public virtual string GetDescription()
        {
            return string.Empty;
        }

        public virtual string GetCharName()
        {
            return string.Empty;
        }

        public virtual string GetCharLine()
        {
            return string.Empty;
        }

        public virtual string GetName()
        {
            return string.Empty;
        }

        /// <summary>
        /// MultiLayerQuest overrides this and the island getter so the target follows its active
        /// step.
        /// </summary>
        public virtual int GetTargetTileId()
        {
            return targetTileId;
        }

        public virtual int GetTargetIslandId()
        {
            return targetIslandId;
        }

        /// <summary>
        /// By default any quest can close at once. TravelQuest inherits this, while FetchQuest
        /// checks resources and MultiLayerQuest checks its current step.
        /// </summary>
        public virtual COMPLETION_STATUS CanComplete(Profile p)
        {
            return COMPLETION_STATUS.COMPLETE_FULLY;
        }

        /// <summary>
        /// Marks the quest done and broadcasts QUEST_COMPLETED_KEY. Subclasses call this before
        /// taking resources, so listeners hear of completion before the deduction happens.
        /// </summary>
        public virtual void Complete(Profile p)
        {
            isCompleted = true;
            ObserverEngine.ObserverMessage m = new ObserverEngine.ObserverMessage(QUEST_COMPLETED_KEY);
            SingletonTemplate<ObserverEngine>.instance.SendGameMessage(QUEST_CHANNEL, m);
            return;
        }
        /// <summary>
        /// Writes eight int32 values in a fixed order. Load must read them back in exactly this
        /// order, and subclasses append their own data after this block.
        /// </summary>
        public virtual void Save(System.IO.BinaryWriter writer)
        {
            writer.Write(originIslandId);
            writer.Write(originIslandTile);
            writer.Write(targetIslandId);
            writer.Write(targetTileId);
            writer.Write(goldReward);
            writer.Write(expReward);
            writer.Write(ticketReward);
            writer.Write((int)qType);
        }
        /// <summary>
        /// Reads the block that Save wrote. The concrete subclass instance must already exist,
        /// because the quest type tag is read only at the end of this method.
        /// </summary>
        public virtual void Load(System.IO.BinaryReader reader, int loadedSaveVer)
        {
            originIslandId = reader.ReadInt32();
            originIslandTile = reader.ReadInt32();
            targetIslandId = reader.ReadInt32();
            targetTileId = reader.ReadInt32();
            goldReward = reader.ReadInt32();
            expReward = reader.ReadInt32();
            // Saves with a version below 6 have no ticket field, so nothing is read and the reward
            // defaults to one ticket. Reading a field here anyway would shift every later field by
            // four bytes.
            if (loadedSaveVer < 6)
            {
                ticketReward = 1;
            }
            else
            {
                ticketReward = reader.ReadInt32();
            }
            qType = (QUEST_TYPE)reader.ReadInt32();
            rewards = null;
        }
        /// <summary>
        /// The default target test compares the quest's own target island. MultiLayerQuest replaces
        /// it with the test of its active step.
        /// </summary>
        public virtual bool IsQuestTarget(int id)
        {
            return targetIslandId == id;
        }
    }

    /// <summary>
    /// Quest fixed to the TRAVEL type. It adds only translated text built from the target island's
    /// name and keeps the always-completable check.
    /// </summary>
    public class TravelQuest : Quest
    {
        public TravelQuest() : base() { }
        public TravelQuest(int _islandId, int _islandTileId, int _targetIslandId, int _targetTileId, int _goldReward, int _expReward, int _ticketReward) : base(_islandId, _islandTileId, _targetIslandId, _targetTileId, _goldReward, _expReward, _ticketReward, QUEST_TYPE.TRAVEL)
        {
            Debug.Log("Created travel quest on island:" + targetIslandId + " targeting" + targetTileId);
        }

        public override string GetDescription()
        {
            GameMap map = Profile.getInstance().activeSession.currentMap;
            // The letter_delivery_quest_text translation receives the target island's name as {0}.
            return String.Format(TranslationHandler.Translate("letter_delivery_quest_text"), map.islands[targetIslandId].name );
        }

        public override string GetName()
        {
            GameMap map = Profile.getInstance().activeSession.currentMap;
            // The name uses the same island lookup as the description, but with the
            // letter_delivery_quest_name key.
            return String.Format(TranslationHandler.Translate("letter_delivery_quest_name"), map.islands[targetIslandId].name);
        }

    }

    /// <summary>
    /// Quest built from an ordered array of steps. currentStep indexes the active step and equals
    /// steps.Length once every step is done. At that point the getters fall back to the quest's own
    /// target, and the step name becomes a message to return to it.
    /// </summary>
    public class MultiLayerQuest : Quest
    {
        /// <summary>
        /// Plain step of a multilayer quest. It targets an island and tile, carries an optional
        /// speaker name and line, and can always be completed. Load builds this class for VISIT and
        /// for the three passenger step types.
        /// </summary>
        public class INTERMEDIATE_STEP
        {
            public string name;//Friendly name to send to the player in the map interface
            public int targetTile;//tile target
            public int targetIsland;//island where the reward is
            public STEP_TYPE stepType;
            public string charName;
            public string charLine;
            public enum STEP_TYPE
            {
                VISIT,//just  visit this tile
                TAKE_PASSENGER,//retrieve this guy to some island. Spawn him when the player boards
                PASSENGER_VISITS,//use in combination with TAKE_PASSENGER for said guy to visit this tourist tile
                RETURN_PASSENGER,//use in combination with TAKE_PASSENGER for said guy to return his destination
                BUY_ISLAND,//buy island
                BUILD_BUILDING,//build a particular building
                RESOURCE_DELIVERY,
                MAILBOX_BUILDING,
                BUILD_ORA_WORKSHOP
            };
            /// <summary>
            /// The speaker name and line default to empty, and GetCharName and GetCharLine return
            /// them unchanged while this step is active.
            /// </summary>
            public INTERMEDIATE_STEP(string _name, int _targetIsland, int _targetTile, STEP_TYPE sType, string _charName = "", string _charLine = "")
            {
                name = _name;
                targetIsland = _targetIsland;
                targetTile = _targetTile;
                stepType = sType;
                charName = _charName;
                charLine = _charLine;
            }

            /// <summary>
            /// Load path. MultiLayerQuest.Load has already read the int type tag that Save writes
            /// first, so this reads the remaining fields and takes the type from the argument.
            /// </summary>
            public INTERMEDIATE_STEP(System.IO.BinaryReader reader, int loadedSaveVer, STEP_TYPE sType)
            {
                stepType = sType;
                name = reader.ReadString();
                targetIsland = reader.ReadInt32();
                targetTile = reader.ReadInt32();
                charName = reader.ReadString();
                charLine = reader.ReadString();
            }

            /// <summary>
            /// Base steps return true; the workshop step overrides this with false.
            /// </summary>
            public virtual bool CanCompleteAutomatically()
            {
                return true;
            }
            /// <summary>
            /// The type tag goes first so that MultiLayerQuest.Load can choose the subclass before
            /// reading the rest. Subclasses append their extra fields after this block.
            /// </summary>
            public virtual void Save(System.IO.BinaryWriter writer)
            {
                writer.Write((int)stepType);
                writer.Write(name);
                writer.Write(targetIsland);
                writer.Write(targetTile);
                writer.Write(charName);
                writer.Write(charLine);
            }

            /// <summary>
            /// A base step needs no resources, so the check passes. The delivery and workshop steps
            /// replace it with an affordability test.
            /// </summary>
            public virtual bool canComplete(Profile p)
            {
                return true;
            }

            public virtual string GetDescription(GameMap map)
            {
                // Uses the step's name as a translation key and fills {0} with the target island's
                // name.
                return string.Format(TranslationHandler.Translate(name), map.islands[targetIsland].name);
            }

            /// <summary>
            /// Broadcasts QUEST_PART_COMPLETED_KEY with this step in slot 0 of the message data, so
            /// listeners can tell which step finished. Subclasses call this before they take
            /// resources.
            /// </summary>
            public virtual void Complete(Profile p)
            {
                ObserverEngine.ObserverMessage m = new ObserverEngine.ObserverMessage(QUEST_PART_COMPLETED_KEY);
                m.data[0] = this;
                SingletonTemplate<ObserverEngine>.instance.SendGameMessage(QUEST_CHANNEL, m);
            }

            public virtual string GetName()
            {
                string name = TranslationHandler.Translate(this.name);
                // The island lookup runs only when the translated text has a {0} placeholder.
                // Steps whose text has no placeholder never touch the map, even when their island
                // is -1.
                if (name.Contains("{0}"))
                {
                    return string.Format(name, Profile.getInstance().activeSession.currentMap.islands[targetIsland].name);
                }

                return name;
            }

            public virtual bool IsTarget(int islandId)
            {
                return targetIsland == islandId;
            }
        }

        /// <summary>
        /// Step that asks the player to hand over a set of items at the target tile. requiredItems
        /// is saved. completionCosts is not saved; both constructors rebuild it through
        /// PrepRequirements.
        /// </summary>
        public class INTERMEDIATE_STEP_RESOUCE_DELIVERY : INTERMEDIATE_STEP
        {
            ResourceContainer requiredItems;
            ResourceCostHint.ResourceCostRecord[] completionCosts;

            public INTERMEDIATE_STEP_RESOUCE_DELIVERY(System.IO.BinaryReader reader, int loadedSaveVer) : base(reader, loadedSaveVer, STEP_TYPE.RESOURCE_DELIVERY)
            {
                // The items follow the base step fields in the stream, in the same order Save
                // writes them.
                requiredItems = new ResourceContainer(reader, loadedSaveVer);
                PrepRequirements();

                //Backwards compat
                if (name == "resource_delivery_quest_text")
                {
                    name = ("resource_delivery_quest_name");
                }
            }
            /// <summary>
            /// Costs are built immediately, so canComplete and Complete can be used on a newly
            /// generated step.
            /// </summary>
            public INTERMEDIATE_STEP_RESOUCE_DELIVERY(string _name, int _targetIsland, int _targetTile, ResourceContainer _requiredItems, string _charName = "", string _charLine = "")  : base(_name, _targetIsland, _targetTile, STEP_TYPE.RESOURCE_DELIVERY, _charName, _charLine)
            {
                requiredItems = _requiredItems;
                PrepRequirements();
            }

            public override void Save(System.IO.BinaryWriter writer)
            {
                base.Save(writer);
                // The item container is appended after the base block, where the reading
                // constructor expects it.
                requiredItems.Save(writer);
            }

            public override string GetDescription(GameMap map)
            {
                var res = requiredItems.getRawItems();
                string resList = string.Empty;

                for (int i = 0; i < res.Count; i++)
                {
                    // Lists only non-null stacks with a positive amount, one per line, as a
                    // rich-text sprite tag followed by a count, for example the res_wood sprite
                    // followed by "x 5".
                    if (res[i] != null && res[i].amount > 0)
                    {
                        resList += "\n<sprite name=\"" + res[i].key + "\">x " + res[i].amount;
                    }
                }

                // Format arguments: {0} is the item list, {1} is the target island's name, and {2}
                // is the translated building type on the target tile.
                string result = String.Format(TranslationHandler.Translate("resource_delivery_quest_text"), resList, map.islands[targetIsland].name, TranslationHandler.Translate( map.islands[targetIsland].tiles[targetTile].buildingType));
                return result;
            }

            /// <summary>
            /// Merges stacks by item key into one cost record per key, so two res_wood stacks of 10
            /// and 5 become one record of 15. Empty slots and non-positive amounts are skipped, and
            /// if nothing is left the array is empty.
            /// </summary>
            void PrepRequirements()
            {
                ///Compile a summary of resources to remove
                var res = requiredItems.getRawItems();

                Dictionary<string, int> costMap = new Dictionary<string, int>();

                for (int i = 0; i < res.Count; i++)
                {
                    if (res[i] != null && res[i].amount > 0)
                    {
                        if (!costMap.ContainsKey(res[i].key))
                            costMap[res[i].key] = res[i].amount;
                        else
                            costMap[res[i].key] += res[i].amount;

                    }
                }

                // The array is sized to the number of distinct keys, so p ends exactly past the
                // last slot.
                completionCosts = new ResourceCostHint.ResourceCostRecord[costMap.Count];
                int p = 0;
                foreach(KeyValuePair<string,int> kvp in costMap)
                {
                    completionCosts[p++] = new ResourceCostHint.ResourceCostRecord(kvp.Value, ResourceCostHint.ResourceCostRecord.resType.item, kvp.Key);
                }
            }

            public override void Complete(Profile p)
            {
                base.Complete(p);
                // After the message is sent, Purchase removes the merged costs using the session
                // resources and the player ship's main container.
                ResourceCostHint.Purchase(completionCosts, p.activeSession.resources, p.activeSession.getPlayerShip().mainShipContainer);
            }

            public override bool canComplete(Profile p)
            {
                // Tests the same merged costs against the active profile's session resources and
                // ship container.
                return ResourceCostHint.CanAfford(completionCosts, Profile.getInstance().activeSession.resources, Profile.getInstance().activeSession.getPlayerShip().mainShipContainer);
            }
        }

        /// <summary>
        /// Step for buying an island. It has no island or tile (both -1), and the building type
        /// that identifies the island is kept in the charLine field.
        /// </summary>
        public class INTERMEDIATE_STEP_ISLAND_PURCHASE : INTERMEDIATE_STEP
        {
            public INTERMEDIATE_STEP_ISLAND_PURCHASE(System.IO.BinaryReader reader, int loadedSaveVer) : base(reader, loadedSaveVer, STEP_TYPE.BUY_ISLAND)
            {
                
            }

            /// <summary>
            /// Storing the building type in charLine lets the base Save and Load carry it without
            /// extra fields.
            /// </summary>
            public INTERMEDIATE_STEP_ISLAND_PURCHASE(string _name, string islandBuildingType) : base(_name, -1, -1, STEP_TYPE.BUY_ISLAND, string.Empty, islandBuildingType)
            {
                
            }

            public override string GetDescription(GameMap map)
            {
                // Fills {0} of the translated step name with the translated building type. The
                // island and tile are not used.
                return String.Format(TranslationHandler.Translate(this.name), TranslationHandler.Translate(charLine));
            }

            public override string GetName()
            {
                // Reusing the description binds {0} to the building type, so the base GetName does
                // not look up an island with index -1.
                return GetDescription(Profile.getInstance().activeSession.currentMap);
            }
        }

        /// <summary>
        /// Step with a fixed cost of 20 res_wood and 8 res_stone, which canComplete tests and
        /// Complete takes. Its restored flag is saved after the base fields.
        /// </summary>
        public class INTERMEDIATE_STEP_ORA_WORKSHOP : INTERMEDIATE_STEP
        {
            /// <summary>
            /// A shared static array, so every workshop step uses the same cost records.
            /// </summary>
            public static ResourceCostHint.ResourceCostRecord[] COMPLETION_COSTS = 
            {
                new ResourceCostHint.ResourceCostRecord(20, ResourceCostHint.ResourceCostRecord.resType.item, "res_wood"),
                new ResourceCostHint.ResourceCostRecord(8, ResourceCostHint.ResourceCostRecord.resType.item, "res_stone")
            };

            bool restored;
            public INTERMEDIATE_STEP_ORA_WORKSHOP(System.IO.BinaryReader reader, int loadedSaveVer) : base(reader, loadedSaveVer, STEP_TYPE.BUILD_ORA_WORKSHOP)
            {
                // Read right after the base fields, matching the order in Save.
                restored = reader.ReadBoolean();
            }

            /// <summary>
            /// The step name is always the ora_restore_workshop key; only the island and tile vary.
            /// </summary>
            public INTERMEDIATE_STEP_ORA_WORKSHOP(int targetIsland, int targetTile) : base("ora_restore_workshop", targetIsland, targetTile, STEP_TYPE.BUILD_ORA_WORKSHOP)
            {
                
            }

            public override void Save(System.IO.BinaryWriter writer)
            {
                base.Save(writer);
                writer.Write(restored);
            }

            public override bool canComplete(Profile p)
            {
                return ResourceCostHint.CanAfford(COMPLETION_COSTS, Profile.getInstance().activeSession.resources, Profile.getInstance().activeSession.getPlayerShip().mainShipContainer);
            }

            /// <summary>
            /// Overrides the base value of true, so this step reports that it cannot complete
            /// automatically.
            /// </summary>
            public override bool CanCompleteAutomatically()
            {
                return false;
            }

            public override void Complete(Profile p)
            {
                base.Complete(p);
                // The completion message is sent first, then the fixed wood and stone costs are
                // taken from the session resources and the ship container.
                ResourceCostHint.Purchase(COMPLETION_COSTS, p.activeSession.resources, p.activeSession.getPlayerShip().mainShipContainer);
            }
        }

        /// <summary>
        /// Step that counts mailboxes in one biome. It has no fixed island or tile (both -1);
        /// IsTarget instead matches islands by biome and guild state. mailboxesBuilt starts at zero
        /// and is saved, but nothing in this class increases it.
        /// </summary>
        public class INTERMEDIATE_STEP_MAILXBOX_BUILDING : INTERMEDIATE_STEP
        {
            public int mailboxesNeeded;
            public int mailboxesBuilt;
            public int targetBiome;

            public INTERMEDIATE_STEP_MAILXBOX_BUILDING(System.IO.BinaryReader reader, int loadedSaveVer) : base(reader, loadedSaveVer, STEP_TYPE.MAILBOX_BUILDING)
            {
                // The read order is biome, needed, built, the same order Save writes them.
                targetBiome = reader.ReadInt32();
                mailboxesNeeded = reader.ReadInt32();
                mailboxesBuilt = reader.ReadInt32();
            }

            public INTERMEDIATE_STEP_MAILXBOX_BUILDING(string _name,  int _targetBiome, int _mailboxesNeeded) : base(_name, -1, -1, STEP_TYPE.MAILBOX_BUILDING)
            {
                targetBiome = _targetBiome;
                mailboxesNeeded = _mailboxesNeeded;
                mailboxesBuilt = 0;
            }

            public override void Save(System.IO.BinaryWriter writer)
            {
                base.Save(writer);
                writer.Write(targetBiome);
                writer.Write(mailboxesNeeded);
                writer.Write(mailboxesBuilt);
            }

            public override string GetDescription(GameMap map)
            {
                // Adds progress text after the name, with the built count as {0} and the needed
                // count as {1}, for example 1 and 2 after one of two mailboxes.
                return GetName() + " " + String.Format(TranslationHandler.Translate("mailboxes_installed"), mailboxesBuilt, mailboxesNeeded);
            }

            /// <summary>
            /// Finds the island's first trade-guild tile; the as-cast turns any other tile type
            /// into null, which makes the island not a target. The biome is read from the island's
            /// tile 0. Example: with targetBiome 2, an island whose tile 0 has biome 2 and whose
            /// guild has no mailbox is a target, and it stops being one once hasMailbox is set.
            /// </summary>
            public override bool IsTarget(int islandId)
            {
                GameSession session = Profile.getInstance().activeSession;
                TradeGuildTileStruct guildTile = session.currentMap.islands[islandId].GetFirstTileWithType("ixnenex_tradeguild", false) as TradeGuildTileStruct;
                if (guildTile != null)
                { 
                    return session.currentMap.islands[islandId].tiles[0].biome == targetBiome && !guildTile.hasMailbox;
                }
                return false;
            }
        }

        /// <summary>
        /// Step for building a structure. Like the island purchase step, it keeps the building type
        /// in charLine and inserts it as {0} in its text.
        /// </summary>
        public class INTERMEDIATE_STEP_BUILDING_PURCHASE : INTERMEDIATE_STEP
        {
            public INTERMEDIATE_STEP_BUILDING_PURCHASE(System.IO.BinaryReader reader, int loadedSaveVer) : base(reader, loadedSaveVer, STEP_TYPE.BUILD_BUILDING)
            {

            }

            public INTERMEDIATE_STEP_BUILDING_PURCHASE(string _name, int _targetIsland, int _targetTile, string buildingName) : base(_name, _targetIsland, _targetTile, STEP_TYPE.BUILD_BUILDING, string.Empty, buildingName)
            {

            }

            public override string GetDescription(GameMap map)
            {
                // Only the building type is inserted; the step's island and tile play no part in
                // the text.
                return String.Format(TranslationHandler.Translate(this.name),TranslationHandler.Translate( charLine));
            }

            public override string GetName()
            {
                return GetDescription( Profile.getInstance().activeSession.currentMap);
            }
        }

        public INTERMEDIATE_STEP.STEP_TYPE questStartAnimationType;//the kind of animation played at the start of the quest, mostly here for deserialization of the save
        string name;//Friendly name to send to the player in the map interface
        /// <summary>
        /// The parameterless constructor leaves this null until Load fills it, and every member
        /// that reads steps.Length needs it to be set.
        /// </summary>
        INTERMEDIATE_STEP[] steps;
        /// <summary>
        /// Index of the active step, from 0 up to steps.Length. The upper value means every step is
        /// done and only the return to the quest's own target is left.
        /// </summary>
        public int currentStep;

        public string specialIndex;//Some quests are leveled ( quests for animal statues for instance are lvl 1 2 or 3, set by the quest handler, used when the quest is accomplished to know which animal counts)

        /// <summary>
        /// Starts at step 0. The array reference is stored as given, so later changes to that array
        /// show up in the quest.
        /// </summary>
        public MultiLayerQuest(string _name, int _islandId, int _islandTileId, int _targetIslandId, int _targetTileId, int _goldReward, int _expReward, int _ticketReward,
                               INTERMEDIATE_STEP.STEP_TYPE _questAnim, INTERMEDIATE_STEP[] _steps, string _specialIndex)
            : base(_islandId, _islandTileId, _targetIslandId, _targetTileId, _goldReward, _expReward, _ticketReward, QUEST_TYPE.MULTILAYER)
        {
            questStartAnimationType=_questAnim;
            name = _name;
            currentStep = 0;
            steps = _steps;
            specialIndex = _specialIndex;
        }
        public MultiLayerQuest() : base() { }

        /// <summary>
        /// While a step is active, the speaker comes from that step; after the last step the
        /// speaker is empty.
        /// </summary>
        public override string GetCharName()
        {
            if (currentStep < steps.Length)
                return steps[currentStep].charName;

            return string.Empty;
        }

        public override string GetCharLine()
        {
            if (currentStep < steps.Length)
                return steps[currentStep].charLine;

            return string.Empty;
        }

        /// <summary>
        /// Builds a numbered list with one line per step, and wraps finished steps (index below
        /// currentStep) in &lt;s&gt; strikethrough rich-text tags. Example with three steps and
        /// currentStep 1: "&lt;s&gt;1) first&lt;/s&gt;", then "2) second" and "3) third", each
        /// ending with a newline.
        /// </summary>
        public override string GetDescription()
        {
            GameMap map = Profile.getInstance().activeSession.currentMap;
            string result = string.Empty;
            for (int i = 0; i < steps.Length; i++)
            {
                if (i < currentStep)
                {
                    result += "<s>";
                }
                result += (i + 1) + ") " + steps[i].GetDescription(map);
                if (i < currentStep)
                {
                    result += "</s>";
                }
                result += "\n";
            }

            return result;
        }
        /// <summary>
        /// Mirrors Save: the base block, name, currentStep, step count, then each step's type tag
        /// and body, then specialIndex. The tag selects the constructor, and each constructor reads
        /// exactly what its Save wrote, so a wrong branch would misalign every later read.
        /// </summary>
        public override void Load(System.IO.BinaryReader reader, int loadedSaveVer)
        {
            base.Load(reader, loadedSaveVer);
            name = reader.ReadString();
            currentStep = reader.ReadInt32();
            int length = reader.ReadInt32();
            this.steps = new INTERMEDIATE_STEP[length];
            for (int i = 0; i < steps.Length; i++)
            {
                INTERMEDIATE_STEP.STEP_TYPE t = (INTERMEDIATE_STEP.STEP_TYPE)reader.ReadInt32();
                // VISIT, TAKE_PASSENGER, PASSENGER_VISITS and RETURN_PASSENGER fall through to the
                // default branch and load as the plain step class.
                switch (t)
                {
                    case INTERMEDIATE_STEP.STEP_TYPE.BUILD_BUILDING:
                        steps[i] = new INTERMEDIATE_STEP_BUILDING_PURCHASE(reader, loadedSaveVer);
                        break;
                    case INTERMEDIATE_STEP.STEP_TYPE.BUY_ISLAND:
                        steps[i] = new INTERMEDIATE_STEP_ISLAND_PURCHASE(reader, loadedSaveVer);
                        break;
                    case INTERMEDIATE_STEP.STEP_TYPE.RESOURCE_DELIVERY:
                        steps[i] = new INTERMEDIATE_STEP_RESOUCE_DELIVERY(reader, loadedSaveVer);
                        break;
                    case INTERMEDIATE_STEP.STEP_TYPE.MAILBOX_BUILDING:
                        steps[i] = new INTERMEDIATE_STEP_MAILXBOX_BUILDING(reader, loadedSaveVer);
                        break;
                    case INTERMEDIATE_STEP.STEP_TYPE.BUILD_ORA_WORKSHOP:
                        steps[i] = new INTERMEDIATE_STEP_ORA_WORKSHOP(reader, loadedSaveVer);
                        break;
                    default:
                        steps[i] = new INTERMEDIATE_STEP(reader, loadedSaveVer, t);
                        break;

                }
            }
            // Saves with a version below 14 have no specialIndex string, so it is set to empty
            // instead of being read.
            if (loadedSaveVer < 14)
            {
                specialIndex = string.Empty;
            }
            else
            {
                specialIndex = reader.ReadString();
            }
        }

        public override void Save(System.IO.BinaryWriter writer)
        {
            base.Save(writer);
            writer.Write(name);
            // currentStep is saved, so a loaded quest resumes at the same step.
            writer.Write(currentStep);
            writer.Write(steps.Length);
            for (int i = 0; i < steps.Length; i++)
            {
                // Each step writes its own type tag before its body, which is what Load switches
                // on.
                steps[i].Save(writer);
            }
            writer.Write(specialIndex);
        }

        /// <summary>
        /// Returns null once every step is done, so callers must check the result before using it.
        /// </summary>
        public INTERMEDIATE_STEP GetCurrentStep()
        {
            if (currentStep < steps.Length)
                return steps[currentStep];

            return null;
        }

        public override bool IsQuestTarget(int id)
        {
            // Once every step is done, no island counts as a target, not even the quest's own
            // targetIslandId.
            if (currentStep >= steps.Length)
                return false;
            return steps[currentStep].IsTarget(id);
        }

        public string GetCurrentStepName()
        {
            if (currentStep >= steps.Length)
            {
                // After the last step, the name becomes the translated return message, with the
                // quest's target island name as {0}.
                return string.Format(TranslationHandler.Translate("multilayer_quest_return_to"), Profile.getInstance().activeSession.currentMap.islands[targetIslandId].name);
            }
            return steps[currentStep].GetName();
        }

        /// <summary>
        /// Example with three steps: at currentStep 0 or 1, a passing canComplete gives
        /// COMPLETE_CURRENT_STEP; at 2, the same test gives COMPLETE_FULLY; at 3, COMPLETE_FULLY is
        /// returned without a test. A failed test gives NONE. With an empty step array, 0 &gt; -1
        /// holds, so the quest is complete at once.
        /// </summary>
        public override COMPLETION_STATUS CanComplete(Profile p)
        {
            if (currentStep > steps.Length - 1)
                return COMPLETION_STATUS.COMPLETE_FULLY;
            else if (currentStep == steps.Length - 1)
                return steps[currentStep].canComplete(p) ? COMPLETION_STATUS.COMPLETE_FULLY : COMPLETION_STATUS.NONE;
            else
                return steps[currentStep].canComplete(p) ? COMPLETION_STATUS.COMPLETE_CURRENT_STEP : COMPLETION_STATUS.NONE;
        }

        /// <summary>
        /// The target follows the active step, and after the last step it is the quest's own tile.
        /// </summary>
        public override int GetTargetTileId()
        {
            if (currentStep >= steps.Length)
                return targetTileId;
            return steps[currentStep].targetTile;
        }

        public override int GetTargetIslandId()
        {
            if (currentStep >= steps.Length)
                return targetIslandId;
            return steps[currentStep].targetIsland;
        }

        public override string GetName()
        {
           // Uses the same placeholder rule as the step GetName, but fills in the quest's
           // targetIslandId.
           string name = TranslationHandler.Translate(this.name);
           if (name.Contains("{0}"))
           {
                GameMap map = Profile.getInstance().activeSession.currentMap;
                return String.Format(name, map.islands[targetIslandId].name);
           }

            return name;
        }

        /// <summary>
        /// Completes the active step, which sends its message and may take resources, and then
        /// advances. There is no bounds check, so call this only while currentStep &lt;
        /// steps.Length.
        /// </summary>
        public void CompleteStep(Profile p)
        {
            steps[currentStep].Complete(p);
            currentStep++;
        }

        /// <summary>
        /// Finishes any still-active step first and then marks the whole quest done, so the step
        /// message is sent before the quest message.
        /// </summary>
        public override void Complete(Profile p)
        {
            if (currentStep < steps.Length)
                CompleteStep(p);
            base.Complete(p);
        }
    }

    /// <summary>
    /// Single-goal quest that can close once the player holds the required items, which are then
    /// removed. As with the delivery step, its cost records are rebuilt from requiredItems and are
    /// not saved.
    /// </summary>
    public class FetchQuest : Quest
    {
        /// <summary>
        /// Items the player must hand over. PrepRequirements turns them into the records that
        /// CanComplete tests and Complete takes.
        /// </summary>
        public ResourceContainer requiredItems;//optional reward of an item
        ResourceCostHint.ResourceCostRecord[] completionCosts;

        /// <summary>
        /// Leaves requiredItems and the costs null until Load runs.
        /// </summary>
        public FetchQuest() : base() { }
        public FetchQuest(int _islandId, int _islandTileId, int _targetIslandId, int _targetTileId, int _goldReward,int _expReward, int _ticketReward, ResourceContainer _requiredItems) : 
            base (_islandId, _islandTileId, _targetIslandId, _targetTileId, _goldReward,_expReward, _ticketReward, QUEST_TYPE.FETCH) {
            requiredItems = _requiredItems;
            PrepRequirements();
        }

        public override void Complete(Profile p)
        {
            base.Complete(p);
            // The completion message goes out first, then the merged costs are removed from the
            // session resources and the ship's main container.
            ResourceCostHint.Purchase(completionCosts, p.activeSession.resources, p.activeSession.getPlayerShip().mainShipContainer);
        }

        /// <summary>
        /// Uses the same merge as the delivery step: one record per item key, with the amounts
        /// summed.
        /// </summary>
        void PrepRequirements()
        {
            ///Compile a summary of resources to remove
            var res = requiredItems.getRawItems();

            Dictionary<string, int> costMap = new Dictionary<string, int>();

            for (int i = 0; i < res.Count; i++)
            {
                if (res[i] != null && res[i].amount > 0)
                {
                    if (!costMap.ContainsKey(res[i].key))
                        costMap[res[i].key] = res[i].amount;
                    else
                        costMap[res[i].key] += res[i].amount;

                }
            }

            completionCosts = new ResourceCostHint.ResourceCostRecord[costMap.Count];
            int p = 0;
            foreach (KeyValuePair<string, int> kvp in costMap)
            {
                completionCosts[p++] = new ResourceCostHint.ResourceCostRecord(kvp.Value, ResourceCostHint.ResourceCostRecord.resType.item, kvp.Key);
            }
        }

        /// <summary>
        /// Either the whole quest can close or nothing can; a fetch quest has no partial steps.
        /// </summary>
        public override COMPLETION_STATUS CanComplete(Profile p)
        {
            if (ResourceCostHint.CanAfford(completionCosts, Profile.getInstance().activeSession.resources, Profile.getInstance().activeSession.getPlayerShip().mainShipContainer))
                return COMPLETION_STATUS.COMPLETE_FULLY;
            return COMPLETION_STATUS.NONE;
        }

        public override void Load(System.IO.BinaryReader reader, int loadedSaveVer)
        {
            base.Load(reader, loadedSaveVer);
            // The items follow the base block, and the costs are rebuilt right after because they
            // are not part of the save.
            requiredItems = new ResourceContainer(reader, loadedSaveVer);
            PrepRequirements();
        }

        public override void Save(System.IO.BinaryWriter writer)
        {
            base.Save(writer);
            requiredItems.Save(writer);
        }

        public override string GetDescription()
        {
            GameMap map = Profile.getInstance().activeSession.currentMap;
            var res = requiredItems.getRawItems();
            string resList = string.Empty;
            
            for (int i = 0; i < res.Count; i++)
            {
                if (res[i] != null && res[i].amount > 0)
                {
                    resList += "\n<sprite name=\"" + res[i].key + "\">x " +res[i].amount;
                }
            }
            
            // Uses the same translation key and argument order as the delivery step: item list,
            // island name, then the translated building type at the quest's target tile.
            string result = String.Format(TranslationHandler.Translate("resource_delivery_quest_text"), resList, map.islands[targetIslandId].name, TranslationHandler.Translate( map.islands[targetIslandId].tiles[targetTileId].buildingType));
            return result;
        }

        public override string GetName()
        {
            GameMap map = Profile.getInstance().activeSession.currentMap;

            string result = String.Format(TranslationHandler.Translate("resource_delivery_quest_name"), map.islands[targetIslandId].name);
            return result;
        }
    }


	/// <summary>
	/// Builds a mailbox quest with at most one mailbox step each for biomes 1, 2 and 3. A step is
	/// added only when its lookup finds trade-guild islands, and it needs the smaller of that
	/// island count and 2. A visit back to the giver's tile always ends the list, so the quest has
	/// one to four steps. Rewards are 4000 gold, 500 experience and 5 tickets.
	/// </summary>
	internal static QuestGenerator.Quest GenerateMailboxQuest(int fromIsland, int fromTile)
	{
		GameSession session = Profile.getInstance().activeSession;
		List<QuestGenerator.MultiLayerQuest.INTERMEDIATE_STEP > steps = new List<QuestGenerator.MultiLayerQuest.INTERMEDIATE_STEP >();
	
		{
			// The number passed as the lookup's second argument is the same one given to the step
			// as its target biome.
			List<IslandMapStruct> islandsWithBuilding = session.currentMap.getIslandsWithBuilding("ixnenex_tradeguild", 1);

			if (islandsWithBuilding.Count > 0)
			{
				// Example: three matching islands give 2 needed mailboxes, and one island gives 1.
				steps.Add(new QuestGenerator.MultiLayerQuest.INTERMEDIATE_STEP_MAILXBOX_BUILDING("mailbox_redcloud", 1, Mathf.Min(islandsWithBuilding.Count, 2)));
			}
		}
		{
			List<IslandMapStruct> islandsWithBuilding = session.currentMap.getIslandsWithBuilding("ixnenex_tradeguild", 2);

			if (islandsWithBuilding.Count > 0)
			{
				steps.Add(new QuestGenerator.MultiLayerQuest.INTERMEDIATE_STEP_MAILXBOX_BUILDING("mailbox_sunfall", 2, Mathf.Min(islandsWithBuilding.Count, 2)));
			}
		}
		{
			List<IslandMapStruct> islandsWithBuilding = session.currentMap.getIslandsWithBuilding("ixnenex_tradeguild", 3);

			if (islandsWithBuilding.Count > 0)
			{
				steps.Add(new QuestGenerator.MultiLayerQuest.INTERMEDIATE_STEP_MAILXBOX_BUILDING("mailbox_azure", 3, Mathf.Min(islandsWithBuilding.Count, 2)));
			}
		}

		steps.Add(new QuestGenerator.MultiLayerQuest.INTERMEDIATE_STEP("report_back", fromIsland, fromTile, QuestGenerator.MultiLayerQuest.INTERMEDIATE_STEP.STEP_TYPE.VISIT, "uncle", "mailboxes_done"));

		// The giver's island and tile are both the origin and the final target, so the quest
		// returns there after its steps.
		return (new QuestGenerator.MultiLayerQuest("quest_13_name_menu", fromIsland, fromTile, fromIsland, fromTile, 4000, 500, 5, QuestGenerator.MultiLayerQuest.INTERMEDIATE_STEP.STEP_TYPE.VISIT, steps.ToArray(), "mbx"));
	}


    /// <summary>
    /// One-step letter delivery to the target tile, built as a multilayer quest. Gold is the map
    /// distance divided by 8 and rounded, with a floor of 100: a distance of 1200 gives 150, while
    /// 400 gives 50, which is raised to 100.
    /// </summary>
    public static QuestGenerator.Quest GenerateLetterQuest(int fromIsland, int fromTile, int targetIsland, int targetTile)
    {
        GameMap map = Profile.getInstance().activeSession.currentMap;
        int goldReward = Mathf.Max(100, Mathf.RoundToInt( Vector2.Distance(map.islands[fromIsland].mapPos, map.islands[targetIsland].mapPos) / 8.0f));
        QuestGenerator.Quest q = new QuestGenerator.MultiLayerQuest("letter_delivery_quest_name", fromIsland, fromTile, targetIsland, targetTile, goldReward, 60, 1, QuestGenerator.MultiLayerQuest.INTERMEDIATE_STEP.STEP_TYPE.VISIT, new QuestGenerator.MultiLayerQuest.INTERMEDIATE_STEP[]{
            new QuestGenerator.MultiLayerQuest.INTERMEDIATE_STEP("letter_delivery_quest_text", targetIsland, targetTile, QuestGenerator.MultiLayerQuest.INTERMEDIATE_STEP.STEP_TYPE.VISIT)
        }, string.Empty);

        return q;
    }

    /// <summary>
    /// Passenger tour of the first explorer, merchant and builder statue islands found, in that
    /// order, followed by a return to the giver's tile. Rewards are 600 gold, 50 experience and 1
    /// ticket.
    /// </summary>
    public static QuestGenerator.Quest GenerateIanQuest(int fromIsland, int fromTile, GameSession session)
    {
        List<IslandMapStruct> islands = session.currentMap.getIslandsWithBuilding("ixnenex_griette_explorer", -1);
        List<IslandMapStruct> islandsM = session.currentMap.getIslandsWithBuilding("ixnenex_griette_merchant", -1);
        List<IslandMapStruct> islandsB = session.currentMap.getIslandsWithBuilding("ixnenex_griette_builder", -1);
        GameMap map = session.currentMap;
        // Each statue step targets the first tile of its statue type on element 0 of the matching
        // lookup.
        Quest q = new QuestGenerator.MultiLayerQuest("quest_11_name", fromIsland, fromTile, fromIsland, fromTile, 600, 50, 1, QuestGenerator.MultiLayerQuest.INTERMEDIATE_STEP.STEP_TYPE.TAKE_PASSENGER, new QuestGenerator.MultiLayerQuest.INTERMEDIATE_STEP[]{
            new QuestGenerator.MultiLayerQuest.INTERMEDIATE_STEP("statue_visit_quest_step", islands[0].islandId, islands[0].GetFirstTileWithType("ixnenex_griette_explorer", false).tileId, QuestGenerator.MultiLayerQuest.INTERMEDIATE_STEP.STEP_TYPE.PASSENGER_VISITS),
            new QuestGenerator.MultiLayerQuest.INTERMEDIATE_STEP("merchant_statue_visit_quest_step", islandsM[0].islandId, islandsM[0].GetFirstTileWithType("ixnenex_griette_merchant", false).tileId, QuestGenerator.MultiLayerQuest.INTERMEDIATE_STEP.STEP_TYPE.PASSENGER_VISITS),
            new QuestGenerator.MultiLayerQuest.INTERMEDIATE_STEP("builder_statue_visit_quest_step", islandsB[0].islandId, islandsB[0].GetFirstTileWithType("ixnenex_griette_builder", false).tileId, QuestGenerator.MultiLayerQuest.INTERMEDIATE_STEP.STEP_TYPE.PASSENGER_VISITS),
            new QuestGenerator.MultiLayerQuest.INTERMEDIATE_STEP("multilayer_tourist_return_to", map.islands[fromIsland].islandId, fromTile, QuestGenerator.MultiLayerQuest.INTERMEDIATE_STEP.STEP_TYPE.RETURN_PASSENGER)
        }, "ian");

        return q;
    }

    /// <summary>
    /// Random.Range with int bounds excludes the upper bound, so type is 0, 1 or 2, and each value
    /// selects one of the three visit generators. If the chosen generator finds no island with its
    /// building, it returns null and that null is passed on.
    /// </summary>
    public static QuestGenerator.Quest GenerateTravelQuest(int fromIsland, int fromTile, GameSession session)
    {
        GameMap map = Profile.getInstance().activeSession.currentMap;

        QuestGenerator.Quest q = null;
        int type = UnityEngine.Random.Range(0, 3);
        switch (type)
        {
            case 0:
                q = GenerateHandVisitQuest(fromIsland, fromTile, session);
                break;
            case 1:
                q = GenerateStatueVisitQuest(fromIsland, fromTile, session);
                break;
            default:
                q = GenerateCarrotVisitQuest(fromIsland, fromTile, session);
                break;
        }

        return q;
    }
    /// <summary>
    /// The passenger visits tile 0 of the first carrot island and then returns to the giver's tile.
    /// Returns null when no island has the building.
    /// </summary>
    public static QuestGenerator.Quest GenerateCarrotVisitQuest(int fromIsland, int fromTile, GameSession session)
    {
        List<IslandMapStruct> carrotIslands = session.currentMap.getIslandsWithBuilding("ixnenex_carrot", -1);

        if (carrotIslands.Count > 0)
        {
            GameMap map = session.currentMap;
            // Gold is the distance divided by 4 and rounded, with no floor: a distance of 600
            // gives 150.
            int goldReward = Mathf.RoundToInt(Vector2.Distance(map.islands[fromIsland].mapPos, carrotIslands[0].mapPos) / 4.0f);
            Quest q = new QuestGenerator.MultiLayerQuest("carrot_visit_quest_name", fromIsland, fromTile, fromIsland, fromTile, goldReward, 100, 1, QuestGenerator.MultiLayerQuest.INTERMEDIATE_STEP.STEP_TYPE.TAKE_PASSENGER,
            new QuestGenerator.MultiLayerQuest.INTERMEDIATE_STEP[]{
				new QuestGenerator.MultiLayerQuest.INTERMEDIATE_STEP("visit_carrot_quest_step", carrotIslands[0].islandId, 0, QuestGenerator.MultiLayerQuest.INTERMEDIATE_STEP.STEP_TYPE.VISIT, "carrot", "carrot_traveller_visit"),
				new QuestGenerator.MultiLayerQuest.INTERMEDIATE_STEP("multilayer_tourist_return_to", map.islands[fromIsland].islandId, fromTile, QuestGenerator.MultiLayerQuest.INTERMEDIATE_STEP.STEP_TYPE.RETURN_PASSENGER)
			}, string.Empty);

            return q;
        }
        return null;
    }

    /// <summary>
    /// Adds a visit to the first wisemen island only if that island is unvisited, then a delivery
    /// of 2 res_medicine at the giver's own tile, so the quest has one or two steps. Rewards are
    /// 750 gold, 125 experience and 1 ticket.
    /// </summary>
    public static QuestGenerator.Quest GenerateAshMedicineQuest(int fromIsland, int fromTile, GameSession session)
    {
        List<IslandMapStruct> islands = session.currentMap.getIslandsWithBuilding("ixnenex_wisemen", -1);
        List<QuestGenerator.MultiLayerQuest.INTERMEDIATE_STEP> steps = new List<QuestGenerator.MultiLayerQuest.INTERMEDIATE_STEP>();

        if (!islands[0].visited)
            steps.Add(new QuestGenerator.MultiLayerQuest.INTERMEDIATE_STEP("visit_island_generic", islands[0].islandId, 0, QuestGenerator.MultiLayerQuest.INTERMEDIATE_STEP.STEP_TYPE.VISIT, "wiseman","you_can_see_us_anytime"));

        ResourceContainer resCont = new ResourceContainer(2);
        resCont.Add("res_medicine", 2, ResourceLoader.GetMaxStackSize("res_medicine"));

        steps.Add(new QuestGenerator.MultiLayerQuest.INTERMEDIATE_STEP_RESOUCE_DELIVERY("deliver_medicine_to_ash", fromIsland, fromTile, resCont));

        Quest q = new QuestGenerator.MultiLayerQuest("quest_4_name_menu", fromIsland, fromTile, fromIsland, fromTile, 750, 125, 1, QuestGenerator.MultiLayerQuest.INTERMEDIATE_STEP.STEP_TYPE.RESOURCE_DELIVERY, steps.ToArray(), "med");

        return q;
    }

    /// <summary>
    /// Chooses the island for Ora's drop-off and workshop, then builds a two-step quest worth 400
    /// gold, 100 experience and 2 tickets.
    /// </summary>
    public static QuestGenerator.Quest GenerateYvoOraQuest(int fromIsland, int fromTile, GameSession session)
    {
        List<IslandMapStruct> haveWorkshop = session.currentMap.getIslandsWithBuilding("ixnenex_ship_workshop", 3);
        List<IslandMapStruct> tradeGuilds = session.currentMap.getIslandsWithBuilding("ixnenex_tradeguild", 3);
        bool foundOne = false;
        // The first trade guild, if biome 3 has one, is the default. The fallbacks look for an
        // island in biome 3 with no workshop and no ship shop, trying guilds, then houses, then
        // trade posts, then any city.
        IslandMapStruct rewardTarget = tradeGuilds.Count > 0 ? tradeGuilds[0] : null;

        for (int i = 0; i < tradeGuilds.Count; i++)
        {
            // An island qualifies when it is not in the workshop list and has no ship shop tile,
            // and the first match ends the scan.
            if (!haveWorkshop.Contains(tradeGuilds[i]) && !tradeGuilds[i].HasTile("ixnenex_shipshop"))
            {
                rewardTarget = tradeGuilds[i];
                foundOne = true;
                break;
            }
        }

        if (!foundOne)//if that didn't fly 
        {
            tradeGuilds = session.currentMap.getIslandsWithBuilding("ixnenex_house", 3);
            for (int i = 0; i < tradeGuilds.Count; i++)
            {
                if (!haveWorkshop.Contains(tradeGuilds[i]) && !tradeGuilds[i].HasTile("ixnenex_shipshop"))
                {
                    rewardTarget = tradeGuilds[i];
                    foundOne = true;
                    break;
                }
            }
        }

        if (!foundOne)//if that didn't fly 
        {
            tradeGuilds = session.currentMap.getIslandsWithBuilding("ixnenex_tradepost", 3);
            for (int i = 0; i < tradeGuilds.Count; i++)
            {
                if (!haveWorkshop.Contains(tradeGuilds[i]) && !tradeGuilds[i].HasTile("ixnenex_shipshop"))
                {
                    rewardTarget = tradeGuilds[i];
                    foundOne = true;
                    break;
                }
            }
        }

        if (!foundOne)//last ditch...
        {
            tradeGuilds = session.currentMap.islands;
            for (int i = 0; i < tradeGuilds.Count; i++)
            {
                // This last pass scans every island on the map and accepts the first City that is
                // not in the workshop list and has no ship workshop tile.
                if (tradeGuilds[i].islandType == IslandMapStruct.IslandType.City
                    && !haveWorkshop.Contains(tradeGuilds[i]) && !tradeGuilds[i].HasTile("ixnenex_ship_workshop"))
                {
                    rewardTarget = tradeGuilds[i];
                    foundOne = true;
                    break;
                }
            }
        }

        List<QuestGenerator.MultiLayerQuest.INTERMEDIATE_STEP> steps = new List<QuestGenerator.MultiLayerQuest.INTERMEDIATE_STEP>();

        // The chosen island is the target of the quest and of both steps, so the drop-off and the
        // workshop happen at the same place.
        Quest q = new QuestGenerator.MultiLayerQuest("quest_8_name_menu", fromIsland, fromTile, rewardTarget.islandId, rewardTarget.tiles.Count, 400, 100, 2, QuestGenerator.MultiLayerQuest.INTERMEDIATE_STEP.STEP_TYPE.TAKE_PASSENGER, new QuestGenerator.MultiLayerQuest.INTERMEDIATE_STEP[]{
            new QuestGenerator.MultiLayerQuest.INTERMEDIATE_STEP("deliver_ora", rewardTarget.islandId, rewardTarget.tiles.Count, QuestGenerator.MultiLayerQuest.INTERMEDIATE_STEP.STEP_TYPE.RETURN_PASSENGER, "ora","ora_are_we_there"),
            new QuestGenerator.MultiLayerQuest.INTERMEDIATE_STEP_ORA_WORKSHOP(rewardTarget.islandId, rewardTarget.tiles.Count)
        }, "yv1");

        return q;
    }

    /// <summary>
    /// Builds a quest around a sand-pit island and adds only the steps still needed: a purchase
    /// when no sand-pit island is player-owned, and a build step for each of sand digging, forge
    /// and tool workshop that the owned island lacks. It always ends by delivering 10 res_bottle to
    /// the giver's tile, so it has one to five steps. Returns null when the map has no sand-pit
    /// island.
    /// </summary>
    public static QuestGenerator.Quest GenerateAshIslandBuyQuest(int fromIsland, int fromTile, GameSession session)
    {
        List<IslandMapStruct> islands = session.currentMap.getIslandsWithBuilding("ixnenex_sandpit", -1);

        if (islands.Count > 0)
        {
            bool islandIsBought = false, hasCrater = false, hasForge = false, isToolWorkshop = false;
            IslandTileStruct tempTile = null;
            for (int i = 0; i < islands.Count; i++)
            {
                // Only the first player-owned sand-pit island is inspected, because the break ends
                // the scan there.
                if (islands[i].ownership == IslandMapStruct.Ownership.ByPlayer)
                {
                    islandIsBought = true;
                    hasCrater = ((tempTile = islands[i].GetFirstTileWithType("ixnenex_sand_digging", false)) != null);
                    hasForge = ((tempTile = islands[i].GetFirstTileWithType("ixnenex_forge", false)) != null);
                    isToolWorkshop = ((tempTile = islands[i].GetFirstTileWithType("ixnenex_tool_workshop", false)) != null);
                    break;
                }
            }

            List<QuestGenerator.MultiLayerQuest.INTERMEDIATE_STEP> steps = new List<QuestGenerator.MultiLayerQuest.INTERMEDIATE_STEP>();

            if (!islandIsBought)
            {
                steps.Add(new QuestGenerator.MultiLayerQuest.INTERMEDIATE_STEP_ISLAND_PURCHASE("buy_island_quest_name", "ixnenex_sandpit"));
            }

            if (!hasCrater)
            {
                // An island and tile of -1 leave the building step without a fixed location.
                steps.Add(new QuestGenerator.MultiLayerQuest.INTERMEDIATE_STEP_BUILDING_PURCHASE("build_building_quest_step_name", -1, -1, "ixnenex_sand_digging"));
            }

            if (!hasForge)
            {
                steps.Add(new QuestGenerator.MultiLayerQuest.INTERMEDIATE_STEP_BUILDING_PURCHASE("build_building_quest_step_name", -1, -1, "ixnenex_forge"));
            }

            if (!isToolWorkshop)
            {
                steps.Add(new QuestGenerator.MultiLayerQuest.INTERMEDIATE_STEP_BUILDING_PURCHASE("build_building_quest_step_name", -1, -1, "ixnenex_tool_workshop"));
            }

            ResourceContainer resCont = new ResourceContainer(2);
            resCont.Add("res_bottle", 10, ResourceLoader.GetMaxStackSize("res_bottle"));

            // The delivery targets the giver's own tile and uses ash as the speaker.
            steps.Add(new QuestGenerator.MultiLayerQuest.INTERMEDIATE_STEP_RESOUCE_DELIVERY("deliver_resources_to_ash", fromIsland, fromTile, resCont, "ash", "ash_delivery_thankyou"));

            GameMap map = session.currentMap;
            Quest q = new QuestGenerator.MultiLayerQuest("ash_build_building_quest_name", fromIsland, fromTile, fromIsland, fromTile, 2000, 500, 4, QuestGenerator.MultiLayerQuest.INTERMEDIATE_STEP.STEP_TYPE.RETURN_PASSENGER,
                steps.ToArray(), "sck"
            );
            return q;
        }
        return null;
    }

    /// <summary>
    /// The passenger visits the first explorer statue tile and then returns to the giver's tile.
    /// Returns null when no island has the statue.
    /// </summary>
    public static QuestGenerator.Quest GenerateStatueVisitQuest(int fromIsland, int fromTile, GameSession session)
    {
        List<IslandMapStruct> statueIslands = session.currentMap.getIslandsWithBuilding("ixnenex_griette_explorer", -1);

        if (statueIslands.Count > 0)
        {
            GameMap map = session.currentMap;
            // Gold is the distance divided by 4 and rounded, with no floor, as in the carrot
            // quest.
            int goldReward = Mathf.RoundToInt(Vector2.Distance(map.islands[fromIsland].mapPos, statueIslands[0].mapPos) / 4.0f);
            Quest q = new QuestGenerator.MultiLayerQuest("statue_visit_quest_name", fromIsland, fromTile, fromIsland, fromTile, goldReward, 100, 1, QuestGenerator.MultiLayerQuest.INTERMEDIATE_STEP.STEP_TYPE.TAKE_PASSENGER, 
            new QuestGenerator.MultiLayerQuest.INTERMEDIATE_STEP[]{
                new QuestGenerator.MultiLayerQuest.INTERMEDIATE_STEP("statue_visit_quest_step", statueIslands[0].islandId, statueIslands[0].GetFirstTileWithType("ixnenex_griette_explorer", false).tileId, QuestGenerator.MultiLayerQuest.INTERMEDIATE_STEP.STEP_TYPE.PASSENGER_VISITS),
                new QuestGenerator.MultiLayerQuest.INTERMEDIATE_STEP("multilayer_tourist_return_to", map.islands[fromIsland].islandId, fromTile, QuestGenerator.MultiLayerQuest.INTERMEDIATE_STEP.STEP_TYPE.RETURN_PASSENGER)
            }, string.Empty);

            return q;
        }
        return null;
    }

    /// <summary>
    /// Same shape as the statue quest, but the visit goes to tile 0 of the first hands island.
    /// </summary>
    public static QuestGenerator.Quest GenerateHandVisitQuest(int fromIsland, int fromTile, GameSession session)
    {
        List<IslandMapStruct> handIslands = session.currentMap.getIslandsWithBuilding("ixnenex_hands", -1);

        if (handIslands.Count > 0)
        {
            GameMap map = session.currentMap;
            int goldReward = Mathf.RoundToInt(Vector2.Distance(map.islands[fromIsland].mapPos, handIslands[0].mapPos) / 4.0f);
            Quest q = new QuestGenerator.MultiLayerQuest("hand_visit_quest_name", fromIsland, fromTile, fromIsland, fromTile, goldReward, 100, 1, QuestGenerator.MultiLayerQuest.INTERMEDIATE_STEP.STEP_TYPE.TAKE_PASSENGER, new QuestGenerator.MultiLayerQuest.INTERMEDIATE_STEP[]{
                new QuestGenerator.MultiLayerQuest.INTERMEDIATE_STEP("visit_hands_quest_step", handIslands[0].islandId, 0, QuestGenerator.MultiLayerQuest.INTERMEDIATE_STEP.STEP_TYPE.VISIT),
                new QuestGenerator.MultiLayerQuest.INTERMEDIATE_STEP("multilayer_tourist_return_to", map.islands[fromIsland].islandId, fromTile, QuestGenerator.MultiLayerQuest.INTERMEDIATE_STEP.STEP_TYPE.RETURN_PASSENGER)
            }, string.Empty);
			return q;
        }
        return null;
    }

    /// <summary>
    /// Gold starts at 20 and experience at 35 per entry. Each entry then adds base price × amount ×
    /// multiplier in gold, and amount × 1, 2 or 3 in experience. Example, BASIC with one entry of 3
    /// items priced 10: 20 + 60 = 80 gold, 35 + 3 = 38 experience, 1 ticket. MEDIUM with 4 items
    /// priced 10: 20 + 90 = 110 gold, 35 + 8 = 43 experience, 2 tickets.
    /// </summary>
    public static QuestGenerator.Quest GenerateFetchQuest(int fromIsland, int fromTile, int targetIsland, int targetTile, COMPLEXITY complexity, ResourceContainer.StoredItem[] requiredItems)
    {
        GameMap map = Profile.getInstance().activeSession.currentMap;

        //now generate a list of possible multipliers depending on complexity
        int reward = 20 * requiredItems.Length;//always gain some for fetching a resource
        int expReward = 35 * requiredItems.Length;
        int ticketReward = 1;

        ResourceContainer required = new ResourceContainer(requiredItems.Length * 2);

        for (int i = 0; i < requiredItems.Length; i++)
        {
            // The price comes from the loaded resource definition for the entry's key.
            ResourceLoader.Resource res = ResourceLoader.activeLoader.GetResource(requiredItems[i].key);//we'll get the bast price of the resource and make it into a bonus
            switch (complexity)
            {
                case COMPLEXITY.BASIC: //this is the "default" quest type for which we don't give away much
                    reward += res.basePriceBronzeCoins * 2 * requiredItems[i].amount;
                    expReward += requiredItems[i].amount;
                    break;
                case COMPLEXITY.MEDIUM:
                    reward += Mathf.RoundToInt(res.basePriceBronzeCoins * 2.25f * requiredItems[i].amount);
                    expReward += requiredItems[i].amount * 2;
                    ticketReward = 2;
                    break;
                case COMPLEXITY.ADVANCED:
                    reward += Mathf.RoundToInt(res.basePriceBronzeCoins * 2.5f * requiredItems[i].amount);
                    expReward += requiredItems[i].amount * 3;
                    ticketReward = 3;
                    break;
            }
            // Each entry is added separately, with its resource's max stack size. The delivery
            // step later merges entries that share a key into one cost record.
            required.Add(requiredItems[i].key, requiredItems[i].amount, ResourceLoader.GetMaxStackSize(requiredItems[i].key));
        }

        // Built as a multilayer quest rather than a FetchQuest, so the resource check and
        // deduction happen in its delivery step.
        QuestGenerator.Quest q = new QuestGenerator.MultiLayerQuest("resource_delivery_quest_name", fromIsland, fromTile, targetIsland, targetTile, reward, expReward, ticketReward, QuestGenerator.MultiLayerQuest.INTERMEDIATE_STEP.STEP_TYPE.VISIT, new QuestGenerator.MultiLayerQuest.INTERMEDIATE_STEP[]{
            new QuestGenerator.MultiLayerQuest.INTERMEDIATE_STEP_RESOUCE_DELIVERY("resource_delivery_quest_name", targetIsland, targetTile, required)
        }, string.Empty);//A one step quest
        return q;
    }

    /// <summary>
    /// One visit to tile 0 of the first musician-statue island, which is also the quest target.
    /// Rewards are 100 gold, 25 experience and no tickets. Returns null when no island has the
    /// statue.
    /// </summary>
    public static QuestGenerator.Quest GenerateLastGrietteQuest(int fromIsland, int fromTile)
    {
        List<IslandMapStruct> islands = Profile.getInstance().activeSession.currentMap.getIslandsWithBuilding("ixnenex_griette_musician", -1);

        if (islands.Count > 0)
        {
            GameMap map = Profile.getInstance().activeSession.currentMap;
            int goldReward = 100;
            Quest q = new QuestGenerator.MultiLayerQuest("new_island_discovery_quest_name", fromIsland, fromTile, islands[0].islandId, 0, goldReward, 25, 0, QuestGenerator.MultiLayerQuest.INTERMEDIATE_STEP.STEP_TYPE.VISIT, new QuestGenerator.MultiLayerQuest.INTERMEDIATE_STEP[]{
                new QuestGenerator.MultiLayerQuest.INTERMEDIATE_STEP("visit_new_island_step", islands[0].islandId, 0, QuestGenerator.MultiLayerQuest.INTERMEDIATE_STEP.STEP_TYPE.VISIT)
            }, "gr4");

            return q;
        }
        return null;
    }

    /// <summary>
    /// Scans ship-shop islands for an abandoned shop. When several are abandoned, a later one in
    /// list order overwrites an earlier one, and the target tile stays 0. The single step brings
    /// the passengers there, for 350 gold, 25 experience and no tickets. Returns null when no
    /// island has a ship shop.
    /// </summary>
    public static QuestGenerator.Quest GenerateShipWreckQuest(int fromIsland, int fromTile)
    {
        List<IslandMapStruct> islands = Profile.getInstance().activeSession.currentMap.getIslandsWithBuilding("ixnenex_shipshop", -1);
        //we need all tes islands that have been abandoned
        int targetIslandId =0, targetIslandTile = 0;
        for (int i = 0; i < islands.Count; i++)
        {
            if (((islands[i].GetFirstTileWithType("ixnenex_shipshop", true) as ShipVendorTileStruct).abandoned))
            {
                targetIslandId = islands[i].islandId;
            }
        }

        if (islands.Count > 0)
        {
            GameMap map = Profile.getInstance().activeSession.currentMap;
            Quest q = new QuestGenerator.MultiLayerQuest("quest_15_name", fromIsland, fromTile, targetIslandId, targetIslandTile, 350, 25, 0, QuestGenerator.MultiLayerQuest.INTERMEDIATE_STEP.STEP_TYPE.TAKE_PASSENGER, new QuestGenerator.MultiLayerQuest.INTERMEDIATE_STEP[]{
                new QuestGenerator.MultiLayerQuest.INTERMEDIATE_STEP("transport_people_to", targetIslandId, targetIslandTile, QuestGenerator.MultiLayerQuest.INTERMEDIATE_STEP.STEP_TYPE.RETURN_PASSENGER)
            }, "swq");

            return q;
        }
        return null;
    }



    /// <summary>
    /// Shuffles the house islands, then takes the first house tile of each island in turn, skipping
    /// abandoned ones, until it has 8 tiles or runs out of islands. Each tile becomes a passenger
    /// visit, followed by a visit to the first wisemen island and a return to the giver, giving 2
    /// to 10 steps. Rewards are 1250 gold, 150 experience and 5 tickets.
    /// </summary>
    public static QuestGenerator.Quest GenerateIraTalesQuest(int fromIsland, int fromTile)
    {
        ///Ok, we need 8 house on different island and one wisemen

        List<IslandMapStruct> islands = Profile.getInstance().activeSession.currentMap.getIslandsWithBuilding("ixnenex_house", -1);
        Util.ShuffleList<IslandMapStruct>(ref islands);
        List<IslandTileStruct> tiles = new List<IslandTileStruct>();

        int i = 0;

        // At most one tile is taken per list entry, so reaching 8 tiles needs at least 8 entries
        // whose first house is not abandoned.
        while (tiles.Count < 8 && i < islands.Count)
        {
            IslandTileStruct t = islands[i].GetFirstTileWithType("ixnenex_house", false);
            if (!(t as HouseTileStruct).abandoned)
              tiles.Add(t);
            i++;
        }

        List<QuestGenerator.MultiLayerQuest.INTERMEDIATE_STEP> steps = new List<QuestGenerator.MultiLayerQuest.INTERMEDIATE_STEP>();

        for (i = 0; i < tiles.Count; i++)
        {
            steps.Add(new QuestGenerator.MultiLayerQuest.INTERMEDIATE_STEP("visit_island_generic", tiles[i].islandId, tiles[i].tileId, QuestGenerator.MultiLayerQuest.INTERMEDIATE_STEP.STEP_TYPE.PASSENGER_VISITS,"ira","quest_16_intermediate_1"));
        }

        islands = Profile.getInstance().activeSession.currentMap.getIslandsWithBuilding("ixnenex_wisemen", -1);
        // The wisemen visit targets tile 0 of element 0 of the lookup, with ira as the speaker.
        steps.Add(new QuestGenerator.MultiLayerQuest.INTERMEDIATE_STEP("visit_island_generic", islands[0].islandId, 0, QuestGenerator.MultiLayerQuest.INTERMEDIATE_STEP.STEP_TYPE.VISIT,"ira", "quest_16_intermediate_2"));
        steps.Add(new QuestGenerator.MultiLayerQuest.INTERMEDIATE_STEP("report_back", fromIsland, fromTile, QuestGenerator.MultiLayerQuest.INTERMEDIATE_STEP.STEP_TYPE.RETURN_PASSENGER, "ira", "quest_16_return_menu"));

        Quest q = new QuestGenerator.MultiLayerQuest("quest_16_name_menu", fromIsland, fromTile, fromIsland, fromTile,1250, 150, 5, QuestGenerator.MultiLayerQuest.INTERMEDIATE_STEP.STEP_TYPE.TAKE_PASSENGER, steps.ToArray(), "ira");

        return q;
    }

}
