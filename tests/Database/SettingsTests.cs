/*
 * Stores settings as the options window does (systems, expiration values, overflow settings, user
 * names and passwords), restarts the server on the same file and reads each back. The server
 * user's password is checked by comparing hashes, while the network controller user's password is
 * read back as plain text.
 */
using System.Data;
using Ixdalin.Praesideo.LoggingApplication.Library;
using Ixdalin.Praesideo.LoggingApplication.Server;
using Xunit;
using Column = Ixdalin.Praesideo.LoggingApplication.Server.ExpirationsAccess.ExpirationColumns;

namespace Tests.Database
{
	public class SettingsTests
	{
		[Fact]
		public void SettingsAreKeptAcrossARestart()
		{
			using (TestDatabase db = new TestDatabase())
			{
				// As the options window stores them.
				LoggingApplicationDatabase database = db.Database;
				DataTable systems = database.Connections.Tables[0];
				systems.Rows.Add(true, "Hall", "10.0.0.2");
				// Lobby is disabled and has a port after its address.
				systems.Rows.Add(false, "Lobby", "lobby:9401");
				database.UpdateConnections();
				// Period 3 with unit 2 reads back as Period 3 and ExpirationUnit 2.
				database.UpdateExpirationValue(EventGroup.General, Column.EventPeriod, 3m);
				database.UpdateExpirationValue(EventGroup.General, Column.EventPeriodUnit, 2);
				database.UpdateExpirationValue(EventGroup.Call, Column.EventOverflowFile, false);
				// Passing NumberOfGroups sets the folder and critical size; the folder then reads
				// back through the call group as well.
				database.UpdateExpirationValue(EventGroup.NumberOfGroups, Column.OverflowFileFolder, "/var/log/");
				database.UpdateExpirationValue(EventGroup.NumberOfGroups, Column.OverflowFileCriticalSize, 2048);
				database.UpdateUserNamePassword(UserType.LoggingServer, "admin", "secret");
				database.UpdateUserNamePassword(UserType.NetworkController, "viewer", "pass word");

				db.Restart();
				database = db.Database;
				// Disabled Lobby is missing from the names but still has an entry in
				// ConnectionInformations, at index 1.
				Assert.Equal(new[] { "Logging Server", "Hall" }, database.ConnectionsSystemNames);
				ConnectionInformation lobby = database.ConnectionInformations[1];
				// The port is not part of the address read back.
				Assert.Equal("lobby", lobby.Address);
				Assert.False(lobby.Enabled);

				ExpirationInformation general = database.GetExpirationInformation(EventGroup.General);
				Assert.Equal(3, general.Period);
				Assert.Equal((ExpirationUnit)2, general.PeriodUnit);
				// The fault period was never set, so it keeps 1 from the schema.
				Assert.Equal(1, database.GetExpirationInformation(EventGroup.Fault).Period);
				Assert.False(database.GetExpirationInformation(EventGroup.Call).OverflowEnabled);
				Assert.Equal("/var/log/", database.GetExpirationInformation(EventGroup.Call).OverflowFolder);
				Assert.Equal(2048, database.OverflowCriticalSize);

				// LogOnWindow's rule for the server user; the viewer user's password is recovered.
				SecurityAccess security = database.getSecurity();
				Assert.Equal("admin", security.GetUserName(UserType.LoggingServer));
				// The stored hash equals a fresh hash of the same password and differs when one
				// letter changes case.
				Assert.Equal(security.HashPassword(UserType.LoggingServer, "secret"), security.GetPasswordHash(UserType.LoggingServer));
				Assert.NotEqual(security.HashPassword(UserType.LoggingServer, "secreT"), security.GetPasswordHash(UserType.LoggingServer));
				Assert.Equal("viewer", security.GetUserName(UserType.NetworkController));
				Assert.Equal("pass word", security.GetPassword(UserType.NetworkController));
			}
		}
	}
}
