/*
 * Queues admin commands for a returning player and opens Title so the sync applies them and
 * uploads the account snapshots. It then deserializes each byte array with CymeLix and checks the
 * inventory, a stat and the player's name attribute.
 */
using System.IO;
using System.Linq;
using ServerStandIn;
using SybeDor;
using Xunit;

public class ProtoSnapshotTests
{
	[Fact]
	public void CymeLixReadsBackTheSnapshotTheSyncUploads ()
	{
		using var game = new GameHarness ();
		Account account = TitleSyncTests.ReturningPlayer (game);
		game.Server.State.QueueAdminCommand (account.UserId, "grant_item:hair001shortblack");
		game.Server.State.QueueAdminCommand (account.UserId, "grant_item:hair001shortblack");
		game.Server.State.QueueAdminCommand (account.UserId, "set_luna:300");
		game.Open ("Title");
		// The stats snapshot being set is taken as the sign that the upload has arrived.
		Assert.True (game.RunUntil (() => account.PlayerStatsPb != null));

		T Read<T> (byte[] bytes) => (T)new CymeLix ().Deserialize (new MemoryStream (bytes), null, typeof(T));
		// Single requires exactly one entry, so the two grants of the same item stack into it with
		// a count of 2.
		Assert.Equal (2u, Read<PBInventory> (account.InventoryPb).item.Single (i => i.ikey == "hair001shortblack").stack_count);
		Assert.Contains (Read<PBPlayerStats> (account.PlayerStatsPb).stats, s => (s.id, s.value) == (4539u, 300));
		Assert.Contains (Read<PBPlayerCustomAttributes> (account.PlayerCustomAttributesPb).custom_attributes, a => (a.ikey, a.value) == ("player_name", "Kenji"));
	}
}
