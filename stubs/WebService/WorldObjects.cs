// Stand-in for the game's web backend: the persistent world. Structures, utilities, furniture,
// vehicles and pickups are kept by the room they were saved in ("location") and read back, one a
// line, as the ':'-separated lines that God's ParseStringTo* methods read. The owner's name and
// faction in those lines come from the owner's avatar (the name without ':' and line breaks, which
// the line cannot hold); "time" is when the record was last saved, "yyyy-MM-dd HH:mm:ss" (three
// ':'-separated parts).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace WebService
{
	sealed class WorldObjects
	{
		// The fields each post stores (all required) and the fields of each line after the ID.
		static readonly string[] StructureFields = { "type", "location", "position", "rotation", "health", "variantID", "avatarID", "colonyID", "inventory" };
		static readonly string[] StructureLine = { "type", "position", "rotation", "health", "variantID", "time", "avatarID", "colonyID", "ownerName", "faction", "inventory" };
		static readonly string[] FragmentFields = { "health", "variantID" };

		static readonly string[] FurnitureFields = { "type", "location", "position", "rotation", "health", "avatarID", "colonyID", "inventory" };
		static readonly string[] FurnitureUpdateFields = { "position", "rotation", "health", "colonyID", "inventory" };
		static readonly string[] FurnitureLine = { "type", "position", "rotation", "health", "avatarID", "colonyID", "ownerName", "faction", "inventory" };

		static readonly string[] VehicleFields = { "type", "location", "position", "rotation", "slots", "avatarID", "colonyID" };
		static readonly string[] VehicleUpdateFields = { "location", "position", "rotation", "slots" };
		static readonly string[] VehicleLine = { "type", "position", "rotation", "slots", "avatarID", "colonyID", "ownerName", "faction" };

		static readonly string[] PickupFields = { "type", "location", "position", "rotation", "amount", "durability", "storageType" };
		static readonly string[] PickupLine = { "type", "position", "rotation", "amount", "durability", "storageType", "time" };

		readonly Avatars m_avatars;
		readonly Table m_structures = new Table();
		readonly Table m_utilities = new Table();
		readonly Table m_furniture = new Table();
		readonly Table m_vehicles = new Table();
		readonly Table m_pickups = new Table();

		public WorldObjects(Avatars avatars)
		{
			m_avatars = avatars;
		}

		public void Register(Dictionary<string, Func<Request, Reply>> routes)
		{
			routes["GetStructureObjects"] = r => List(m_structures, r, StructureLine);
			routes["GetUtilityObjects"] = r => List(m_utilities, r, StructureLine);
			routes["PostStructureObject"] = r => Add(Structures(r), r, StructureFields);
			routes["PostStructureObjectUpdate"] = r => Update(Structures(r), r, StructureFields, StructureKind(r));
			routes["PostStructureFragmentInfo"] = r => Update(Structures(r), r, FragmentFields, StructureKind(r));
			routes["PostStructureObjectRemove"] = r => Remove(Structures(r), r, StructureKind(r));

			routes["GetFurnitureObjects"] = r => List(m_furniture, r, FurnitureLine);
			routes["PostFurnitureObject"] = r => Add(m_furniture, r, FurnitureFields);
			routes["PostFurnitureObjectUpdate"] = r => Update(m_furniture, r, FurnitureUpdateFields, "Furniture");
			routes["PostFurnitureObjectDestroy"] = r => Remove(m_furniture, r, "Furniture");

			routes["GetVehicles"] = r => List(m_vehicles, r, VehicleLine);
			routes["PostVehicle"] = r => Add(m_vehicles, r, VehicleFields);
			routes["PostVehicleUpdate"] = r => Update(m_vehicles, r, VehicleUpdateFields, "Vehicle");
			routes["PostVehicleRemove"] = r => Remove(m_vehicles, r, "Vehicle");

			routes["GetPickupObjects"] = r => List(m_pickups, r, PickupLine);
			routes["PostPickupObjectUpdate"] = PostPickupObjectUpdate;
			routes["PostPickupObjectDestroy"] = r => Remove(m_pickups, r, "Pickup");
		}

		/// <summary>
		/// isUtility=1 addresses the utilities, 0 the structures.
		/// </summary>
		Table Structures(Request request)
		{
			string isUtility = request.Text("isUtility");
			if (isUtility != "0" && isUtility != "1")
			{
				throw new ArgumentError("isUtility must be 0 or 1");
			}
			return isUtility == "1" ? m_utilities : m_structures;
		}

		static string StructureKind(Request request)
		{
			return request.Text("isUtility") == "1" ? "Utility" : "Structure";
		}

		/// <summary>
		/// The records saved at the location, one line each in the order they were made; empty when
		/// there are none.
		/// </summary>
		Reply List(Table table, Request request, string[] line)
		{
			string location = request.Text("location");
			return Reply.Lines(table.All.Where(o => o["location"] == location).Select(o => Line(o, line)));
		}

		/// <summary>
		/// Answers the new record's ID.
		/// </summary>
		static Reply Add(Table table, Request request, string[] fields)
		{
			string[] values = Values(request, fields);
			Record record = table.Add();
			Store(record, fields, values);
			return Reply.Ok(record.ID);
		}

		static Reply Update(Table table, Request request, string[] fields, string kind)
		{
			ulong id = request.ULong("ID");
			string[] values = Values(request, fields);
			Record record = table.Find(id);
			if (record == null)
			{
				return Reply.NotFound(kind + " " + id + " not found");
			}
			Store(record, fields, values);
			return Reply.Ok(kind + " " + id + " updated");
		}

		/// <summary>
		/// The record is gone afterwards either way; the reply says whether it was there.
		/// </summary>
		static Reply Remove(Table table, Request request, string kind)
		{
			ulong id = request.ULong("ID");
			return Reply.Ok(kind + " " + id + (table.Remove(id) ? " removed" : " not found"));
		}

		/// <summary>
		/// ID 0, or an ID that is not saved, adds a new pickup; a saved one is updated. Answers the
		/// pickup's ID.
		/// </summary>
		Reply PostPickupObjectUpdate(Request request)
		{
			ulong id = request.ULong("ID");
			string[] values = Values(request, PickupFields);
			Record record = id == 0 ? null : m_pickups.Find(id);
			if (record == null)
			{
				record = m_pickups.Add();
			}
			Store(record, PickupFields, values);
			return Reply.Ok(record.ID);
		}

		/// <summary>
		/// Every field's value, checked before anything is stored. Owner IDs and amounts must be whole
		/// numbers.
		/// </summary>
		static string[] Values(Request request, string[] fields)
		{
			string[] values = new string[fields.Length];
			for (int i = 0; i < fields.Length; i++)
			{
				switch (fields[i])
				{
					case "avatarID":
						values[i] = request.ULong(fields[i]).ToString(CultureInfo.InvariantCulture);
						break;
					case "colonyID":
						values[i] = request.UInt(fields[i]).ToString(CultureInfo.InvariantCulture);
						break;
					case "amount":
						values[i] = request.Int(fields[i]).ToString(CultureInfo.InvariantCulture);
						break;
					default:
						values[i] = request.Text(fields[i]);
						break;
				}
			}
			return values;
		}

		static void Store(Record record, string[] fields, string[] values)
		{
			for (int i = 0; i < fields.Length; i++)
			{
				record[fields[i]] = values[i];
			}
			record["time"] = DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
		}

		string Line(Record record, string[] fields)
		{
			ulong owner;
			ulong.TryParse(record["avatarID"], NumberStyles.None, CultureInfo.InvariantCulture, out owner);

			List<string> parts = new List<string> { record.IDText };
			foreach (string field in fields)
			{
				switch (field)
				{
					case "ownerName":
						parts.Add(m_avatars.NameOf(owner).Replace(":", string.Empty).Replace("\r", string.Empty).Replace("\n", string.Empty));
						break;
					case "faction":
						parts.Add(m_avatars.FactionOf(owner));
						break;
					default:
						parts.Add(record[field]);
						break;
				}
			}
			return string.Join(":", parts);
		}
	}
}
