/*
 * These tests run the EF Core pieces against an in-memory SQLite database. They check DateOnly
 * stored as text, strings stored encrypted through EncryptionConverter, column comments that come
 * from the audited base entity, and the bulk ConcurrencyStamp setter. OpenAsync opens one
 * connection and creates the schema. An in-memory SQLite database lives only while its connection
 * is open, so every PatientDb in a test shares that connection, which is disposed last. RawAsync
 * reads columns with plain SQL to show exactly what the converters wrote.
 */
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;
using Volo.Abp.Security.Encryption;

namespace Oblalix.Web.Foundation.Tests;

public class EfCoreTests
{
    public class Patient : MyFullAuditedEntity<Guid>
    {
        public Patient()
        {
        }

        public Patient(Guid id) : base(id)
        {
        }

        public DateOnly? BirthDate { get; set; }

        public string Phone { get; set; }
    }

    private sealed class PatientDb(SqliteConnection connection) : DbContext
    {
        public DbSet<Patient> Patients => Set<Patient>();

        protected override void OnConfiguring(DbContextOptionsBuilder options) => options.UseSqlite(connection);

        protected override void OnModelCreating(ModelBuilder builder) => builder.Entity<Patient>(e =>
        {
            // ExtraProperties is left out of the model, since this context configures no
            // conversion for it.
            e.Ignore(p => p.ExtraProperties);
            e.Property(p => p.BirthDate).HasConversion(new DateOnlyToStringConverter());
            e.Property(p => p.Phone).HasConversion(new EncryptionConverter());
        });
    }

    private static async Task<SqliteConnection> OpenAsync()
    {
        var connection = new SqliteConnection("DataSource=:memory:");
        await connection.OpenAsync();
        // A short-lived context only creates the tables, and the connection stays open to keep the
        // database alive.
        await using var db = new PatientDb(connection);
        await db.Database.EnsureCreatedAsync();
        return connection;
    }

    private static async Task<List<(string BirthDate, string Phone)>> RawAsync(SqliteConnection connection, string order = "Id")
    {
        var command = connection.CreateCommand();
        // The order value is pasted into the SQL text as given, and callers pass only column
        // names.
        command.CommandText = $"SELECT BirthDate, Phone FROM Patients ORDER BY {order}";
        var rows = new List<(string, string)>();
        await using var reader = await command.ExecuteReaderAsync();
        while (await reader.ReadAsync())
        {
            // NULL is kept as null, so the tests can tell a missing value from an empty string.
            rows.Add((reader.IsDBNull(0) ? null : reader.GetString(0), reader.IsDBNull(1) ? null : reader.GetString(1)));
        }

        return rows;
    }

    [Fact]
    public async Task Dates_as_text_encrypted_columns_comments_and_bulk_concurrency_stamp()
    {
        using var app = TestApp.Create();
        await using var connection = await OpenAsync();
        Patient one = new(Guid.NewGuid()) { BirthDate = new DateOnly(1990, 2, 3), Phone = "13800001111" },
            two = new(Guid.NewGuid()), three = new(Guid.NewGuid());
        await using (var db = new PatientDb(connection))
        {
            db.Patients.AddRange(one, two, three);
            await db.SaveChangesAsync();

            // Column comments are design-time metadata that the runtime model leaves out, so the
            // design-time model is read instead.
            var type = db.GetService<IDesignTimeModel>().Model.FindEntityType(typeof(Patient));
            Assert.Equal("创建时间", type.FindProperty(nameof(Patient.CreationTime)).GetComment());
            Assert.Equal("租户id", type.FindProperty(nameof(Patient.TenantId)).GetComment());
            Assert.Equal("时间戳", type.FindProperty(nameof(Patient.ConcurrencyStamp)).GetComment());
        }

        // Only the first patient has a phone, which singles out its row.
        var (birthDate, phone) = (await RawAsync(connection)).Single(r => r.Phone != null);
        Assert.Equal("1990-02-03", birthDate);
        Assert.NotEqual("13800001111", phone);
        // The stored text differs from the number but decrypts with the app's
        // IStringEncryptionService, which shows the converter and the service agree.
        Assert.Equal("13800001111", app.Get<IStringEncryptionService>().Decrypt(phone));

        await using (var db = new PatientDb(connection))
        {
            var read = await db.Patients.SingleAsync(p => p.Id == one.Id);
            Assert.Equal((new DateOnly(1990, 2, 3), "13800001111"), (read.BirthDate, read.Phone));

            var matched = await db.Patients.Where(p => p.Id == one.Id || p.Id == two.Id)
                .ExecuteUpdateAsync(s => EfCoreUpdateSetExtensions.SetConcurrencyStamp<Patient>(s));
            Assert.Equal(2, matched);
        }

        await using (var db = new PatientDb(connection))
        {
            var stamps = await db.Patients.AsNoTracking().ToDictionaryAsync(p => p.Id, p => p.ConcurrencyStamp);
            // Each new stamp is 32 lowercase hex characters, and the third patient, outside the
            // filter, keeps its original stamp.
            Assert.All([one, two], p => Assert.Matches("^[0-9a-f]{32}$", stamps[p.Id]));
            Assert.NotEqual(one.ConcurrencyStamp, stamps[one.Id]);
            Assert.NotEqual(two.ConcurrencyStamp, stamps[two.Id]);
            Assert.Equal(three.ConcurrencyStamp, stamps[three.Id]);
        }
    }

    [Fact]
    public async Task Converters_keep_null_and_empty_values_and_date_text_sorts_by_date()
    {
        using var app = TestApp.Create();
        await using var connection = await OpenAsync();
        await using (var db = new PatientDb(connection))
        {
            // Without the zero padding of "yyyy-MM-dd", 2000-1-10 would sort before 2000-1-9 and 999 after 2000.
            db.Patients.AddRange(
                new Patient(Guid.NewGuid()) { BirthDate = new DateOnly(2000, 1, 10), Phone = "" },
                new Patient(Guid.NewGuid()) { BirthDate = new DateOnly(999, 12, 31) },
                new Patient(Guid.NewGuid()) { BirthDate = new DateOnly(2000, 1, 9) },
                new Patient(Guid.NewGuid()));
            await db.SaveChangesAsync();
        }

        var raw = await RawAsync(connection, "BirthDate");
        // Ascending SQLite order puts NULL first, and the zero-padded texts then compare in date
        // order.
        Assert.Equal([null, "0999-12-31", "2000-01-09", "2000-01-10"], raw.Select(r => r.BirthDate));
        // Null phones stay null and the empty phone is stored as an empty string, not as cipher
        // text.
        Assert.Equal([null, null, null, ""], raw.Select(r => r.Phone));

        await using (var db = new PatientDb(connection))
        {
            // OrderBy on the converted property is translated to ORDER BY on the stored text.
            var read = await db.Patients.OrderBy(p => p.BirthDate).ToListAsync();
            Assert.Null(read[0].BirthDate);
            Assert.Equal(new DateOnly(999, 12, 31), read[1].BirthDate);
            Assert.Equal("", read[3].Phone);
        }
    }
}
