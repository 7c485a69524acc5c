// Stand-in for the game's edge server: the routes store.*, gacha.*, equipment.*, training.*, skill.*, constellation.*, iap.*.
// Each pays from and grants to the player as the store keeps it (game_info.hc, the role's role_info.sc,
// inventory, energy ...), at the prices, costs and drops of the game's tables (Table; a row's values by
// RoutesBattle's Row, ItemRow, Number, Text), and answers with the sections that the client's handler
// reads: "account" (ParseCgsResultForAccount), "role_info" (ParseCgsResultForRole), "energy", "gacha",
// "skill", "constellation", and the items as ParseCgsResultForItem reads them: add.items {slot: item}
// for new slots, change {slot: {num ...}}, a count of 0 for a slot emptied. A role's items are
// role_profile.inventory: item {slot: {id, num, Part, Attrs, Extra_Attrs, ps}} and equipment {part:
// slot}. A refused route leaves the player as it was.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace StandInServer
{
	public partial class EdgeGame
	{
		/// <summary>The attributes of a gear's base (Attrs), each with the item table's Max&lt;name&gt;.</summary>
		static readonly string[] BaseAttributes = { "Attack", "Defence", "Hp" };

		static readonly Random s_random = new Random();

		partial void AddStoreRoutes()
		{
			OnStore("store.buy_material", BuyMaterial);
			OnStore("store.buy_gear_set", BuyGearSet);
			OnStore("store.buy_gem", BuyGem);
			OnStore("store.inventory", InventoryChange);
			OnStore("store.buy_sc", BuySc);
			OnStore("store.buy_energy", BuyEnergy);
			OnStore("store.buy_ap_energy", call => BuyRefill(call, "ap"));
			OnStore("store.buy_bp_energy", call => BuyRefill(call, "bp"));
			OnStore("store.refresh_sc_info", RefreshScInfo);
			OnStore("store.refresh_energy_info", RefreshEnergyInfo);
			OnStore("gacha.buy_gacha", BuyGacha);
			OnStore("equipment.equipment_reforge", Reforge);
			OnStore("equipment.equipment_breakdown", Breakdown);
			OnStore("training.upgrade", Train);
			OnStore("skill.upgrade", UpgradeSkill);
			OnStore("constellation.embed", Embed);
			OnStore("constellation.convert", Convert);
			OnStore("iap.get_iap_info", IapInfo);
			// The store's stand-in (Zenmetor.IAP) completes no purchase, so no receipt here is a paid one.
			OnStore("iap.verify_iap", call => { throw new Refused(PreconditionFailed); });
		}

		/// <summary>A route that puts the player back as it was when it refuses halfway.</summary>
		void OnStore(string messageType, Route route)
		{
			On(messageType, call =>
			{
				JsonNode before = call.Player?.DeepClone();
				try
				{
					return route(call);
				}
				catch (Refused)
				{
					if (before != null)
						((JsonObject)call.Account["players"])[call.Server] = before;
					throw;
				}
			});
		}

		static void Require(bool condition)
		{
			if (!condition)
				throw new Refused(PreconditionFailed);
		}

		static JsonObject RoleInfo(JsonObject role)
		{
			return Section(role, "role_info");
		}

		#region currencies

		/// <summary>Takes HC from the account (game_info.hc), refused where short; the reply's account shows the rest.</summary>
		static void PayHc(Call call, long amount, JsonObject reply)
		{
			JsonObject info = GameInfo(call);
			Require(amount >= 0 && Num(info, "hc") >= amount);
			info["hc"] = Num(info, "hc") - amount;
			Section(reply, "account")["hc"] = info["hc"].DeepClone();
		}

		/// <summary>Adds coins to the role (role_info.sc; a negative amount pays, refused where short); the reply's role_info shows them.</summary>
		static void AddSc(JsonObject role, long amount, JsonObject reply)
		{
			JsonObject info = RoleInfo(role);
			Require(Num(info, "sc") + amount >= 0);
			info["sc"] = Num(info, "sc") + amount;
			Section(reply, "role_info")["sc"] = info["sc"].DeepClone();
		}

		/// <summary>A daily count {last_update, times}: its times today (UTC), 0 on a new day.</summary>
		static long TimesToday(JsonObject counter)
		{
			return Num(counter, "last_update") / 86400 == Now() / 86400 ? Num(counter, "times") : 0;
		}

		/// <summary>A daily count set to times now.</summary>
		static JsonObject Counted(long times)
		{
			return new JsonObject { ["last_update"] = Now(), ["times"] = times };
		}

		/// <summary>A limit of the player's VIP level (a column of VIPData), or the account's own value (a key of game_info).</summary>
		long VipLimit(Call call, string column, string key)
		{
			JsonObject row = Row("VIPData", Num(GameInfo(call), "vip").ToString());
			return Column(row, column) != null ? (long)Number(row, column) : Num(GameInfo(call), key);
		}

		#endregion

		#region items

		/// <summary>
		/// A role's items (role_profile.inventory.item) as a route takes and gives them, writing into its reply
		/// what ParseCgsResultForItem reads (as AddItem does): slots it made under add.items, slots it changed
		/// under change with their count (0 once emptied) and the fields it changed.
		/// </summary>
		class Items
		{
			readonly EdgeGame _game;
			readonly JsonObject _role, _items, _reply;

			public Items(EdgeGame game, JsonObject role, JsonObject reply)
			{
				_game = game;
				_role = role;
				_items = Section(Section(role, "inventory"), "item");
				_reply = reply;
			}

			public JsonObject Slot(string slot)
			{
				return slot == null ? null : _items[slot] as JsonObject;
			}

			/// <summary>How many a slot holds: its num, 1 without one (as the client counts it), 0 for no slot.</summary>
			static long Held(JsonObject item)
			{
				return item == null ? 0 : item["num"] == null ? 1 : Num(item, "num");
			}

			public long Count(string itemId)
			{
				return _items.Where(s => (string)s.Value["id"] == itemId).Sum(s => Held((JsonObject)s.Value));
			}

			/// <summary>Shows a slot as it is now in the reply: its count and the fields named.</summary>
			public void Show(string slot, params string[] fields)
			{
				JsonObject item = Slot(slot);
				JsonObject made = _reply["add"]?["items"] as JsonObject;
				if (made?[slot] != null)
				{
					if (item == null)
						made.Remove(slot);
					else
						made[slot] = item.DeepClone();
					return;
				}
				JsonObject change = Section(Section(_reply, "change"), slot);
				change["num"] = Held(item);
				foreach (string field in fields)
					change[field] = item?[field]?.DeepClone();
			}

			/// <summary>Takes count of a slot's item, refused where short; the slot goes once empty.</summary>
			public void TakeSlot(string slot, long count)
			{
				JsonObject item = Slot(slot);
				Require(item != null && count > 0 && Held(item) >= count);
				item["num"] = Held(item) - count;
				if (Num(item, "num") == 0)
					_items.Remove(slot);
				Show(slot);
			}

			/// <summary>Takes count of an item from its stacks, refused where short.</summary>
			public void Take(string itemId, long count)
			{
				if (count <= 0)
					return;
				Require(Count(itemId) >= count);
				foreach (string slot in _items.Where(s => (string)s.Value["id"] == itemId).Select(s => s.Key).ToList())
				{
					long taken = Math.Min(count, Held(Slot(slot)));
					TakeSlot(slot, taken);
					count -= taken;
					if (count == 0)
						break;
				}
			}

			/// <summary>Gives count of an item (AddItem), each new piece of gear with its attributes rolled; returns its (last) slot.</summary>
			public string Give(string itemId, long count)
			{
				HashSet<string> before = new HashSet<string>(_items.Select(s => s.Key));
				_game.AddItem(_role, itemId, count, _reply);
				string slot = null;
				foreach (string made in _items.Select(s => s.Key).Where(s => !before.Contains(s)).ToList())
				{
					slot = made;
					if (Column(_game.ItemRow(itemId), "Type")?.ToString().ToLowerInvariant() == "gear")
					{
						_game.Roll(_game.ItemRow(itemId), Slot(made));
						Show(made);
					}
				}
				return slot ?? _items.First(s => (string)s.Value["id"] == itemId).Key;
			}
		}

		/// <summary>An attribute's weight in the power score (AttributesValueData), 0 for one it does not list.</summary>
		double Weight(string attribute)
		{
			return Number(Table("JsonData/AttributesValueData"), attribute);
		}

		/// <summary>
		/// Rolls a piece of gear's attributes into item (Attrs, Extra_Attrs, ps): each base attribute between half
		/// and all of the item's maximum; AdditionalAttributesNumber extra attributes (AttributesValueData's
		/// others), sharing the power score that the item's MaxPs leaves above its best base.
		/// </summary>
		void Roll(JsonObject row, JsonObject item)
		{
			JsonObject attrs = new JsonObject();
			double score = 0, best = 0;
			foreach (string name in BaseAttributes)
			{
				double max = Number(row, "Max" + name);
				double value = Math.Round(max * (0.5 + s_random.NextDouble() / 2));
				attrs[name] = value;
				score += value * Weight(name);
				best += max * Weight(name);
			}
			JsonObject extras = new JsonObject();
			List<string> names = Table("JsonData/AttributesValueData").Select(a => a.Key)
				.Where(a => !BaseAttributes.Contains(a) && Weight(a) > 0).OrderBy(a => s_random.Next()).ToList();
			int count = Math.Min(names.Count, (int)Number(row, "AdditionalAttributesNumber"));
			double share = Math.Max(0, Number(row, "MaxPs") - best) / Math.Max(1, count);
			foreach (string name in names.Take(count))
			{
				double value = Math.Round(share * (0.5 + s_random.NextDouble() / 2) / Weight(name), 2);
				extras[name] = value;
				score += value * Weight(name);
			}
			item["Attrs"] = attrs;
			item["Extra_Attrs"] = extras;
			item["ps"] = (long)score;
		}

		/// <summary>A role's equipment (role_profile.inventory.equipment: part -> slot).</summary>
		static JsonObject Equipment(JsonObject role)
		{
			return Section(Section(role, "inventory"), "equipment");
		}

		static bool IsEquipped(JsonObject role, string slot)
		{
			return Equipment(role).Any(e => e.Value != null && e.Value.ToString() == slot);
		}

		/// <summary>Shows in the reply's role_info the role's power score and attributes as account.get_role_info gives them.</summary>
		void ShowWorn(Call call, JsonObject role, JsonObject reply)
		{
			Section(reply, "role_info")["ps"] = PowerScore(role);
			Section(reply, "role_info")["combat_attrs"] = CombatAttrs(role, call.Role);
		}

		#endregion

		#region store

		/// <summary>store.buy_material: item_to_buy {item: count}, each at its HCBuyPrice.</summary>
		JsonNode BuyMaterial(Call call)
		{
			JsonObject reply = new JsonObject();
			Items items = new Items(this, RoleProfile(call), reply);
			long price = 0;
			foreach (KeyValuePair<string, JsonNode> buy in call.Body["item_to_buy"] as JsonObject ?? new JsonObject())
			{
				long count = Num((JsonObject)call.Body["item_to_buy"], buy.Key);
				long each = (long)Number(ItemRow(buy.Key), "HCBuyPrice");
				Require(count > 0 && each > 0);
				price += each * count;
				items.Give(buy.Key, count);
			}
			PayHc(call, price, reply);
			return reply;
		}

		/// <summary>store.buy_gear_set: a piece (item_id) of a set shop (set_id), paid in the shop's shards; the role's gear_set_info counts it.</summary>
		JsonNode BuyGearSet(Call call)
		{
			string setId = call.Str("set_id"), itemId = call.Str("item_id");
			JsonObject shop = Row("SetGearShopData", setId)
				?? Table("JsonData/SetGearShopData").Select(s => s.Value as JsonObject).FirstOrDefault(s => Text(s, "ShopId") == setId);
			JsonObject prices = Column(shop, "gearsets") as JsonObject;
			Require(prices != null && prices[itemId] != null);
			JsonObject role = RoleProfile(call);
			JsonObject reply = new JsonObject();
			Items items = new Items(this, role, reply);
			// the piece first, in a slot of its own: a stack of shards emptied here must not lend it its slot
			items.Give(itemId, 1);
			items.Take(Text(shop, "ShardType"), (long)Number(prices, itemId));
			JsonObject bought = Section(Section(RoleInfo(role), "gear_set_info"), setId);
			bought[itemId] = Num(bought, itemId) + 1;
			Section(Section(reply, "role_info"), "gear_set_info")[setId] = bought.DeepClone();
			return reply;
		}

		/// <summary>store.buy_gem: a crystal of the crystal shop (ConstellationShopData: HCPrice, RequireVIP).</summary>
		JsonNode BuyGem(Call call)
		{
			string gemId = call.Str("gem_id");
			JsonObject offer = Row("ConstellationShopData", gemId);
			Require(offer != null && Number(offer, "RequireVIP") <= Num(GameInfo(call), "vip"));
			JsonObject reply = new JsonObject();
			PayHc(call, (long)Number(offer, "HCPrice"), reply);
			new Items(this, RoleProfile(call), reply).Give(gemId, 1);
			return reply;
		}

		/// <summary>
		/// The inventory screen's changes (store.inventory, and before a breakdown): new_equip [slot] worn on the
		/// gear's part (what it replaces comes off), then item_to_sell {slot: count} sold at ScSellPrice (gear
		/// still worn is not sold).
		/// </summary>
		void ChangeInventory(Call call, JsonObject role, Items items, JsonObject reply)
		{
			foreach (JsonNode worn in call.Body["new_equip"] as JsonArray ?? new JsonArray())
			{
				string slot = worn?.ToString();
				JsonObject item = items.Slot(slot);
				string part = (string)item?["Part"] ?? Text(ItemRow((string)item?["id"]), "Part");
				Require(item != null && !string.IsNullOrEmpty(part) && part != "none");
				Equipment(role)[part.ToLowerInvariant()] = long.Parse(slot);
			}
			JsonObject sold = call.Body["item_to_sell"] as JsonObject ?? new JsonObject();
			long coins = 0;
			foreach (KeyValuePair<string, JsonNode> sale in sold)
			{
				JsonObject item = items.Slot(sale.Key);
				Require(item != null && !IsEquipped(role, sale.Key));
				coins += (long)Number(ItemRow((string)item["id"]), "ScSellPrice") * Num(sold, sale.Key);
				items.TakeSlot(sale.Key, Num(sold, sale.Key));
			}
			if (sold.Count > 0)
				AddSc(role, coins, reply);
			ShowWorn(call, role, reply);
		}

		/// <summary>store.inventory: the inventory screen's sales and equipment.</summary>
		JsonNode InventoryChange(Call call)
		{
			JsonObject role = RoleProfile(call);
			JsonObject reply = new JsonObject();
			ChangeInventory(call, role, new Items(this, role, reply), reply);
			return reply;
		}

		/// <summary>
		/// The day's next trade of HC, after times of them: the rows of its cost (ExchangeTimesData) and of what the
		/// role's level gets (ExchangeLevelData); refused past the VIP level's trades (column, else the account's key).
		/// </summary>
		void NextTrade(Call call, JsonObject role, long times, string column, string key, out JsonObject cost, out JsonObject gain)
		{
			cost = Row("ExchangeTimesData", (times + 1).ToString());
			gain = Row("ExchangeLevelData", Num(RoleInfo(role), "level").ToString());
			Require(cost != null && gain != null && times < VipLimit(call, column, key));
		}

		/// <summary>store.buy_sc: the day's next trade of HC (ExchangeTimesData HctoSc) for the role level's coins (ExchangeLevelData GetSc), within the VIP level's trades.</summary>
		JsonNode BuySc(Call call)
		{
			JsonObject role = RoleProfile(call);
			long times = TimesToday(RoleInfo(role)["sc_info"] as JsonObject);
			JsonObject cost, gain;
			NextTrade(call, role, times, "MaxBuySC", "max_buy_sc_times", out cost, out gain);
			JsonObject reply = new JsonObject();
			PayHc(call, (long)Number(cost, "HctoSc"), reply);
			AddSc(role, (long)Number(gain, "GetSc"), reply);
			RoleInfo(role)["sc_info"] = Counted(times + 1);
			Section(reply, "role_info")["sc_info"] = Counted(times + 1);
			return reply;
		}

		/// <summary>store.buy_energy: the day's next trade of HC (HCtoenergy) for the role level's energy (GetEnergy), up to the energy limit.</summary>
		JsonNode BuyEnergy(Call call)
		{
			JsonObject role = RoleProfile(call);
			JsonObject energy = Section(role, "energy");
			long times = TimesToday(energy["buy_energy_info"] as JsonObject);
			JsonObject cost, gain;
			NextTrade(call, role, times, "MaxBuyEnergy", "max_buy_energy_times", out cost, out gain);
			long stamina = Num(energy, "_stamina") + (long)Number(gain, "GetEnergy");
			Require(stamina <= Setting("energy_limit", stamina));
			JsonObject reply = new JsonObject();
			PayHc(call, (long)Number(cost, "HCtoenergy"), reply);
			energy["_stamina"] = stamina;
			energy["buy_energy_info"] = Counted(times + 1);
			reply["energy"] = new JsonObject { ["_stamina"] = stamina, ["buy_energy_info"] = Counted(times + 1) };
			return reply;
		}

		/// <summary>store.buy_ap_energy, store.buy_bp_energy: refills the energy (kind "ap" or "bp") for its EnergyHCPrice.</summary>
		JsonNode BuyRefill(Call call, string kind)
		{
			JsonObject energy = Section(RoleProfile(call), "energy");
			Require(Num(energy, "_" + kind) < Num(energy, "max_" + kind));
			JsonObject reply = new JsonObject();
			PayHc(call, (long)Number(Row("EnergyData", kind), "EnergyHCPrice"), reply);
			energy["_" + kind] = Num(energy, "max_" + kind);
			// Full: no recovery to wait for.
			energy[kind + "_recover_time"] = 0;
			reply["energy"] = new JsonObject { ["_" + kind] = energy["_" + kind].DeepClone(), [kind + "_recover_time"] = 0 };
			return reply;
		}

		/// <summary>store.refresh_sc_info: the day's coin trades and the VIP level's limit.</summary>
		JsonNode RefreshScInfo(Call call)
		{
			JsonObject info = RoleInfo(RoleProfile(call));
			info["sc_info"] = Counted(TimesToday(info["sc_info"] as JsonObject));
			return new JsonObject
			{
				["role_info"] = new JsonObject { ["sc_info"] = info["sc_info"].DeepClone() },
				["account"] = new JsonObject { ["max_buy_sc_times"] = VipLimit(call, "MaxBuySC", "max_buy_sc_times") },
			};
		}

		/// <summary>store.refresh_energy_info: the day's energy trades and the VIP level's limit.</summary>
		JsonNode RefreshEnergyInfo(Call call)
		{
			JsonObject energy = Section(RoleProfile(call), "energy");
			energy["buy_energy_info"] = Counted(TimesToday(energy["buy_energy_info"] as JsonObject));
			return new JsonObject
			{
				["energy"] = new JsonObject { ["buy_energy_info"] = energy["buy_energy_info"].DeepClone() },
				["account"] = new JsonObject { ["max_buy_energy_times"] = VipLimit(call, "MaxBuyEnergy", "max_buy_energy_times") },
			};
		}

		#endregion

		#region gacha

		/// <summary>Whether a class (of an item, a gacha's entry) is the role's, or all (or none named).</summary>
		static bool ClassMatches(string itemClass, string role)
		{
			return string.IsNullOrEmpty(itemClass) || itemClass.Equals("all", StringComparison.OrdinalIgnoreCase) || itemClass.Equals(role, StringComparison.OrdinalIgnoreCase);
		}

		/// <summary>
		/// gacha.buy_gacha: count (1 or 10) draws of a gacha (GachaItemData), paid as cost_type names it (hc, sc,
		/// token: its TokenId, free: FreeDrawMax a day, FreeDrawInterval minutes apart). Each draw is one of the
		/// gacha's items (chaseitem_list) for the role's class; a draw that reaches a guarantee's round
		/// (GachaGuaranteeData: the first cycle all of them, later ones those not RewardOnce) adds its item as
		/// a reward. The role's gacha_info counts the draws (reward_info, total_count) and the free ones.
		/// </summary>
		JsonNode BuyGacha(Call call)
		{
			string gachaId = call.Str("gacha_id"), costType = call.Str("cost_type");
			long count = call.Long("count");
			JsonObject gacha = Row("GachaItemData", gachaId);
			JsonObject role = RoleProfile(call);
			long level = Num(RoleInfo(role), "level");
			Require(gacha != null && (count == 1 || count == 10) && Number(gacha, "IsEnable") != 0
				&& Number(gacha, "VisibleLevelMin") <= level && level <= Number(gacha, "VisibleLevelMax"));
			JsonObject info = Section(Section(Section(role, "gacha"), "gacha_info"), gachaId);
			JsonObject reply = new JsonObject();
			JsonObject roleReply = Section(reply, "role_info");

			string suffix = count == 1 ? "1" : "10";
			JsonArray free = info["free_count"] as JsonArray;
			long lastFree = free != null ? (long)free[0] : 0, usedFree = free != null && lastFree / 86400 == Now() / 86400 ? (long)free[1] : 0;
			if (costType == "free")
			{
				Require(count == 1 && Number(gacha, "IsSpecial") == 0 && usedFree < Number(gacha, "FreeDrawMax")
					&& Now() >= lastFree + (long)Number(gacha, "FreeDrawInterval") * 60);
				info["free_count"] = new JsonArray(Now(), usedFree + 1);
			}
			else if (costType == "hc")
			{
				long price = (long)Number(gacha, "HCPrice" + suffix);
				Require(price > 0);
				PayHc(call, price, reply);
			}
			else if (costType == "sc")
			{
				long price = (long)Number(gacha, "SCPrice" + suffix);
				Require(price > 0);
				AddSc(role, -price, reply);
			}
			else
			{
				string tokenId = Text(gacha, "TokenId");
				long price = (long)Number(gacha, "TokenPrice" + suffix);
				JsonObject tokens = Section(RoleInfo(role), "token");
				Require(costType == "token" && !string.IsNullOrEmpty(tokenId) && price > 0 && Num(tokens, tokenId) >= price);
				tokens[tokenId] = Num(tokens, tokenId) - price;
				Section(roleReply, "token")[tokenId] = tokens[tokenId].DeepClone();
			}

			List<string> pool = (Column(gacha, "chaseitem_list") as JsonArray ?? new JsonArray()).OfType<JsonObject>()
				.Where(c => ItemRow((string)c["item"]) != null && ClassMatches((string)c["class"], call.Role))
				.Select(c => (string)c["item"]).ToList();
			Require(pool.Count > 0);
			List<JsonObject> guarantees = Table("JsonData/GachaGuaranteeData").Select(g => g.Value as JsonObject)
				.Where(g => Text(g, "GachaId") == gachaId).ToList();
			long cycle = guarantees.Select(g => (long)Number(g, "Round")).DefaultIfEmpty(0).Max();

			Items items = new Items(this, role, reply);
			JsonArray drawn = new JsonArray();
			for (long i = 0; i < count; i++)
			{
				string itemId = pool[s_random.Next(pool.Count)];
				drawn.Add(new JsonObject { ["item_id"] = itemId, ["count"] = 1, ["item_pos"] = long.Parse(items.Give(itemId, 1)) });
				info["reward_info"] = Num(info, "reward_info") + 1;
				info["total_count"] = Num(info, "total_count") + 1;
				if (cycle == 0)
					continue;
				long round = (Num(info, "reward_info") - 1) % cycle + 1;
				bool firstCycle = Num(info, "total_count") <= cycle;
				foreach (JsonObject hit in guarantees.Where(g => (long)Number(g, "Round") == round && (firstCycle || Number(g, "RewardOnce") == 0)))
				{
					string rewardId = (Column(hit, "items") as JsonArray ?? new JsonArray()).Select(x => x?.ToString()).FirstOrDefault(x => ClassMatches(Text(ItemRow(x), "Class"), call.Role))
						?? Text(hit, "HitItem") ?? pool[s_random.Next(pool.Count)];
					drawn.Add(new JsonObject { ["item_id"] = rewardId, ["count"] = 1, ["item_pos"] = long.Parse(items.Give(rewardId, 1)), ["is_reward"] = 1 });
				}
			}
			if (roleReply.Count == 0)
				reply.Remove("role_info");
			reply["gacha_items"] = drawn;
			reply["gacha"] = new JsonObject { ["gacha_info"] = new JsonObject { [gachaId] = info.DeepClone() } };
			return reply;
		}

		#endregion

		#region equipment

		/// <summary>
		/// equipment.equipment_reforge (item_pos, action): preview rolls the gear's attributes anew for its
		/// ReforgeCostSc and Count of ReforgeCostItem and keeps them under the player's "reforge" until save puts
		/// them on the gear or cancel drops them.
		/// </summary>
		JsonNode Reforge(Call call)
		{
			string slot = call.Str("item_pos"), action = call.Str("action");
			JsonObject role = RoleProfile(call);
			JsonObject reply = new JsonObject();
			Items items = new Items(this, role, reply);
			JsonObject gear = items.Slot(slot);
			JsonObject pending = call.Player["reforge"] as JsonObject;
			call.Player.Remove("reforge");
			if (action == "cancel")
				return reply;
			Require(gear != null);
			if (action == "save")
			{
				Require(pending != null && (string)pending["role"] == call.Role && (string)pending["slot"] == slot);
				JsonObject rolled = (JsonObject)pending["item"];
				foreach (KeyValuePair<string, JsonNode> field in rolled)
					gear[field.Key] = field.Value.DeepClone();
				items.Show(slot, rolled.Select(f => f.Key).ToArray());
				if (IsEquipped(role, slot))
					ShowWorn(call, role, reply);
				return reply;
			}
			JsonObject row = ItemRow((string)gear["id"]);
			Require(action == "preview" && Number(row, "CanBeReforge") > 0 && string.IsNullOrEmpty(Text(row, "SetGear")));
			AddSc(role, -(long)Number(row, "ReforgeCostSc"), reply);
			items.Take(Text(row, "ReforgeCostItem"), (long)Number(row, "Count"));
			JsonObject preview = new JsonObject();
			Roll(row, preview);
			call.Player["reforge"] = new JsonObject { ["role"] = call.Role, ["slot"] = slot, ["item"] = preview };
			reply["new_item"] = new JsonObject { ["item"] = preview.DeepClone() };
			return reply;
		}

		/// <summary>
		/// equipment.equipment_breakdown: the inventory screen's changes (as store.inventory), then the gear at
		/// item_pos broken down by its BreakDownRule (BreakDownRuleData: each item at its Rate, CountMin to
		/// CountMax of it); new_item lists what it gave.
		/// </summary>
		JsonNode Breakdown(Call call)
		{
			JsonObject role = RoleProfile(call);
			JsonObject reply = new JsonObject();
			Items items = new Items(this, role, reply);
			ChangeInventory(call, role, items, reply);
			string slot = call.Str("item_pos");
			JsonObject gear = items.Slot(slot);
			JsonObject rule = Row("BreakDownRuleData", Text(ItemRow((string)gear?["id"]), "BreakDownRule"));
			Require(gear != null && rule != null && !IsEquipped(role, slot));
			items.TakeSlot(slot, 1);
			JsonArray given = new JsonArray();
			foreach (JsonObject drop in (rule["item"] as JsonArray ?? new JsonArray()).OfType<JsonObject>())
			{
				if (s_random.NextDouble() >= Number(drop, "Rate"))
					continue;
				long count = s_random.Next((int)Number(drop, "CountMin"), (int)Number(drop, "CountMax") + 1);
				if (count <= 0)
					continue;
				items.Give((string)drop["Item"], count);
				given.Add(new JsonObject { ["item_id"] = (string)drop["Item"], ["count"] = count });
			}
			reply["new_item"] = given;
			return reply;
		}

		#endregion

		#region growth

		/// <summary>
		/// training.upgrade: raises a part's training level (equipment_part) by one, up to the role's level and
		/// PlayerBasicData's level_limit (30 without it, as the client), for TrainingCostData's CostSc and Items at
		/// the current level.
		/// </summary>
		JsonNode Train(Call call)
		{
			string part = call.Str("equipment_part");
			JsonObject role = RoleProfile(call);
			JsonObject info = RoleInfo(role);
			JsonObject levels = Section(info, "training_level");
			long level = Num(levels, part);
			JsonObject cost = Row("TrainingCostData", level.ToString());
			Require(levels[part] != null && cost != null && level < Num(info, "level") && level < Setting("level_limit", 30));
			JsonObject reply = new JsonObject();
			AddSc(role, -(long)Number(cost, "CostSc"), reply);
			Items items = new Items(this, role, reply);
			foreach (JsonObject need in (Column(cost, "Items") as JsonArray ?? new JsonArray()).OfType<JsonObject>())
				items.Take((string)need["item_id"], Num(need, "count"));
			levels[part] = level + 1;
			Section(reply, "role_info")["training_level"] = new JsonObject { [part] = level + 1 };
			ShowWorn(call, role, reply);
			return reply;
		}

		/// <summary>
		/// skill.upgrade: raises a skill of the role's class (skill_id) by one level, from SkillLevelData's row of its
		/// level (CostSc, CostItem and CostItemCount, UnlockLevel), short of the skill's highest level.
		/// </summary>
		JsonNode UpgradeSkill(Call call)
		{
			string skillId = call.Str("skill_id");
			JsonObject role = RoleProfile(call);
			JsonObject skills = Section(Section(role, "skill"), "skill_data");
			long level = Num(skills, skillId);
			List<JsonObject> rows = Table("JsonData/SkillLevelData").Select(r => r.Value as JsonObject).Where(r => Text(r, "SkillId") == skillId).ToList();
			JsonObject row = rows.FirstOrDefault(r => (long)Number(r, "Level") == level);
			string skillClass = Text(Row("SkillData", skillId), "Class");
			Require(row != null && rows.Any(r => Number(r, "Level") > level) && Number(row, "UnlockLevel") <= Num(RoleInfo(role), "level")
				&& (skillClass == null || skillClass == call.Role));
			JsonObject reply = new JsonObject();
			AddSc(role, -(long)Number(row, "CostSc"), reply);
			new Items(this, role, reply).Take(Text(row, "CostItem"), (long)Number(row, "CostItemCount"));
			skills[skillId] = level + 1;
			reply["skill"] = new JsonObject { ["skill_data"] = new JsonObject { [skillId] = level + 1 } };
			return reply;
		}

		/// <summary>The role's star maps (constellation.starmap_data: map -> socket -> crystal); a map is there once unlocked.</summary>
		static JsonObject StarMaps(JsonObject role)
		{
			return Section(Section(role, "constellation"), "starmap_data");
		}

		static void ShowStarMaps(JsonObject role, JsonObject reply)
		{
			reply["constellation"] = new JsonObject { ["starmap_data"] = StarMaps(role).DeepClone() };
		}

		/// <summary>
		/// constellation.embed: puts a crystal (item_id) in a socket of an unlocked star map, one the role's level
		/// has opened (ConstellationData's sockets: level, type) and of the crystal's SocketType; a crystal it held
		/// goes back to the inventory.
		/// </summary>
		JsonNode Embed(Call call)
		{
			string mapId = call.Str("starmap_id"), socketId = call.Str("socket_id"), crystalId = call.Str("item_id");
			JsonObject role = RoleProfile(call);
			JsonObject map = StarMaps(role)[mapId] as JsonObject;
			JsonObject socket = (Column(Row("ConstellationData", mapId), "sockets") as JsonObject)?[socketId] as JsonObject;
			Require(map != null && socket != null && Num(socket, "level") <= Num(RoleInfo(role), "level")
				&& Number(ItemRow(crystalId), "SocketType") == Num(socket, "type"));
			JsonObject reply = new JsonObject();
			Items items = new Items(this, role, reply);
			items.Take(crystalId, 1);
			string held = (string)map[socketId];
			if (!string.IsNullOrEmpty(held))
				items.Give(held, 1);
			map[socketId] = crystalId;
			ShowStarMaps(role, reply);
			ShowWorn(call, role, reply);
			return reply;
		}

		/// <summary>
		/// constellation.convert: merges CompoundNum crystals (item_id) into one of their CompoundResult; with a
		/// star map and socket (starmap_id, socket_id) that hold one of them, that one counts and the socket
		/// holds the result.
		/// </summary>
		JsonNode Convert(Call call)
		{
			string crystalId = call.Str("item_id"), mapId = call.Str("starmap_id"), socketId = call.Str("socket_id");
			JsonObject row = ItemRow(crystalId);
			long needed = (long)Number(row, "CompoundNum");
			string result = Text(row, "CompoundResult");
			Require(needed > 0 && ItemRow(result) != null);
			JsonObject role = RoleProfile(call);
			JsonObject reply = new JsonObject();
			Items items = new Items(this, role, reply);
			if (mapId != null)
			{
				JsonObject map = StarMaps(role)[mapId] as JsonObject;
				Require(map != null && socketId != null && (string)map[socketId] == crystalId);
				items.Take(crystalId, needed - 1);
				map[socketId] = result;
				ShowWorn(call, role, reply);
			}
			else
			{
				items.Take(crystalId, needed);
				items.Give(result, 1);
			}
			ShowStarMaps(role, reply);
			return reply;
		}

		#endregion

		#region iap

		/// <summary>
		/// iap.get_iap_info: the account's purchases (hc, vip, total_iap, iap_info {product: times}, first_iap 0
		/// before the first) and each product of IAPData with its first-purchase bonus and the purchases its
		/// LimitTimes leaves.
		/// </summary>
		JsonNode IapInfo(Call call)
		{
			JsonObject info = GameInfo(call);
			JsonObject bought = Section(info, "iap_info");
			JsonArray products = new JsonArray();
			foreach (JsonObject product in Table("JsonData/IAPData").Select(p => p.Value).OfType<JsonObject>())
			{
				string id = Text(product, "IAPId");
				long limit = (long)Number(product, "LimitTimes");
				products.Add(new JsonObject
				{
					["id"] = id,
					["prime_hc"] = Number(product, "BonusHcCount"),
					["limit_time"] = limit > 0 ? Math.Max(0, limit - Num(bought, id)) : 0,
				});
			}
			return new JsonObject
			{
				["account"] = new JsonObject
				{
					["hc"] = Num(info, "hc"),
					["vip"] = Num(info, "vip"),
					["total_iap"] = Num(info, "total_iap"),
					["iap_info"] = bought.DeepClone(),
					["first_iap"] = bought.Count > 0 ? 1 : 0,
				},
				["iap_items"] = products,
			};
		}

		#endregion
	}
}
