/*
 * Reshapes the User, Perfil and Access tables by replacing older columns with a new set, as an
 * Entity Framework Core migration. Up drops seven columns and adds eight, giving each new
 * non-nullable column a default so that rows already present receive a value. Down drops those
 * eight and re-adds the seven earlier ones with explicit store types. Because columns are dropped
 * rather than renamed, their values do not survive in either direction. BuildTargetModel records
 * the model after Up, and AlteracaoNomePropriedadeAccess later recases LifelongAccess.
 */
using System;
using Infra.Context;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace Infra.Migrations
{
    /// <summary>
    /// Binds the migration to ModelContext. Its id sorts before the one in
    /// AlteracaoNomePropriedadeAccess, so this migration runs first.
    /// </summary>
    [DbContext(typeof(ModelContext))]
    [Migration("20200427145908_AlteracaoUsuarioEmail")]
    public class AlteracaoUsuarioEmail : Migration
    {
        /// <summary>
        /// Drops come first: four columns from User, one from Perfil and two from Access. Each
        /// DropColumn takes the column name and then the table.
        /// </summary>
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropColumn("ChangePassword", "User");

            migrationBuilder.DropColumn("Login", "User");

            migrationBuilder.DropColumn("PasswordExpirationPeriod", "User");

            migrationBuilder.DropColumn("PasswordRepetition", "User");

            migrationBuilder.DropColumn("Description", "Perfil");

            // LifetimeAccess and MaximumAccessDate leave Access here, while LifelongAccess and
            // AccessDeadline are added below as new columns, so existing flags and dates are
            // discarded rather than carried over.
            migrationBuilder.DropColumn("LifetimeAccess", "Access");

            migrationBuilder.DropColumn("MaximumAccessDate", "Access");

            // Positional arguments follow the AddColumn parameter order: name, table, store type,
            // unicode, maximum length, row version, schema, nullable, default value, then later
            // options left null. A null store type lets the provider choose one from the CLR type.
            // Nullable is false here with default 0, which fills the column for every existing
            // user row.
            migrationBuilder.AddColumn<int>("BlockPasswordRepeat", "User", null, null, null, false, null, false, 0, null, null, null, null, null, null, null, null);

            // Email gets a maximum length of 254 and a non-null default, so the not-null rule
            // holds for rows that existed before. UserName below is added with the same shape.
            migrationBuilder.AddColumn<string>("Email", "User", null, null, 254, false, null, false, "", null, null, null, null, null, null, null, null);

            // Like BlockPasswordRepeat and PasswordExpirationTime, this column is non-nullable, so
            // existing rows take its default of false.
            migrationBuilder.AddColumn<bool>("IsChangePassword", "User", null, null, null, false, null, false, false, null, null, null, null, null, null, null, null);

            migrationBuilder.AddColumn<int>("PasswordExpirationTime", "User", null, null, null, false, null, false, 0, null, null, null, null, null, null, null, null);

            migrationBuilder.AddColumn<string>("UserName", "User", null, null, 254, false, null, false, "", null, null, null, null, null, null, null, null);

            // Name on Perfil and AccessDeadline on Access are nullable (eighth argument true) with
            // no default, so existing rows hold null; this matches the unconstrained string and
            // the DateTime? in the target model.
            migrationBuilder.AddColumn<string>("Name", "Perfil", null, null, null, false, null, true, null, null, null, null, null, null, null, null, null);

            migrationBuilder.AddColumn<DateTime>("AccessDeadline", "Access", null, null, null, false, null, true, null, null, null, null, null, null, null, null, null);

            // Non-nullable with default false, so every existing Access row starts with this flag
            // false.
            migrationBuilder.AddColumn<bool>("LifelongAccess", "Access", null, null, null, false, null, false, false, null, null, null, null, null, null, null, null);
        }

        /// <summary>
        /// Removes the eight columns Up added, then restores the seven it dropped. The restored
        /// columns come back at their defaults or null, not with their former data.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropColumn("BlockPasswordRepeat", "User");

            migrationBuilder.DropColumn("Email", "User");

            migrationBuilder.DropColumn("IsChangePassword", "User");

            migrationBuilder.DropColumn("PasswordExpirationTime", "User");

            migrationBuilder.DropColumn("UserName", "User");

            migrationBuilder.DropColumn("Name", "Perfil");

            migrationBuilder.DropColumn("AccessDeadline", "Access");

            migrationBuilder.DropColumn("LifelongAccess", "Access");

            // Unlike Up, each re-added column names its store type (bool, nvarchar2(254), int,
            // nclob, timestamp) explicitly, so the rollback fixes the exact types instead of
            // leaving them to the provider.
            migrationBuilder.AddColumn<bool>("ChangePassword", "User", "bool", null, null, false, null, false, false, null, null, null, null, null, null, null, null);

            // Login is restored as non-nullable text capped at 254 with a non-null default, the
            // same shape Up gives Email and UserName.
            migrationBuilder.AddColumn<string>("Login", "User", "nvarchar2(254)", null, 254, false, null, false, "", null, null, null, null, null, null, null, null);

            migrationBuilder.AddColumn<int>("PasswordExpirationPeriod", "User", "int", null, null, false, null, false, 0, null, null, null, null, null, null, null, null);

            migrationBuilder.AddColumn<int>("PasswordRepetition", "User", "int", null, null, false, null, false, 0, null, null, null, null, null, null, null, null);

            // Description and MaximumAccessDate are the only restored columns that allow null, so
            // they are given no default.
            migrationBuilder.AddColumn<string>("Description", "Perfil", "nclob", null, null, false, null, true, null, null, null, null, null, null, null, null, null);

            migrationBuilder.AddColumn<bool>("LifetimeAccess", "Access", "bool", null, null, false, null, false, false, null, null, null, null, null, null, null, null);

            migrationBuilder.AddColumn<DateTime>("MaximumAccessDate", "Access", "timestamp", null, null, false, null, true, null, null, null, null, null, null, null, null, null);
        }

        /// <summary>
        /// Describes the model after Up. User keeps Name, Password and Phone, which this migration
        /// leaves untouched, alongside the new columns, and Company is unchanged.
        /// </summary>
        protected override void BuildTargetModel(ModelBuilder modelBuilder)
        {
            modelBuilder
                .HasAnnotation("ProductVersion", "3.1.3");

            modelBuilder.Entity("Domain.Classes.Access", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int");

                    b.Property<DateTime?>("AccessDeadline")
                        .HasColumnType("timestamp");

                    // Spelled LifelongAccess here to match Up; the snapshot in the later rename
                    // migration is the one that switches the casing.
                    b.Property<bool>("LifelongAccess")
                        .HasColumnType("bool");

                    b.HasKey("Id");

                    b.ToTable("Access");
                });

            modelBuilder.Entity("Domain.Classes.Company", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int");

                    b.Property<string>("ConnectionString")
                        .HasColumnType("nclob");

                    b.Property<string>("Name")
                        .HasColumnType("nclob");

                    b.Property<bool>("Status")
                        .HasColumnType("bool");

                    b.HasKey("Id");

                    b.ToTable("Company");
                });

            modelBuilder.Entity("Domain.Classes.Profile", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int");

                    b.Property<string>("Name")
                        .HasColumnType("nclob");

                    b.HasKey("Id");

                    b.ToTable("Perfil");
                });

            modelBuilder.Entity("Domain.Classes.User", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int");

                    b.Property<int?>("AccessId")
                        .HasColumnType("int");

                    b.Property<int>("BlockPasswordRepeat")
                        .HasColumnType("int");

                    b.Property<int?>("CompanyId")
                        .HasColumnType("int");

                    // Required with a maximum length of 254, matching the nvarchar2(254) type and
                    // the length passed when Up adds the column.
                    b.Property<string>("Email")
                        .IsRequired()
                        .ValueGeneratedOnAdd()
                        .HasColumnType("nvarchar2(254)")
                        .HasMaxLength(254);

                    b.Property<bool>("IsChangePassword")
                        .HasColumnType("bool");

                    b.Property<string>("Name")
                        .IsRequired()
                        .HasColumnType("nvarchar2(100)")
                        .HasMaxLength(100);

                    b.Property<string>("Password")
                        .IsRequired()
                        .HasColumnType("nvarchar2(100)")
                        .HasMaxLength(100);

                    b.Property<int>("PasswordExpirationTime")
                        .HasColumnType("int");

                    b.Property<string>("Phone")
                        .HasColumnType("nclob");

                    b.Property<int?>("ProfileId")
                        .HasColumnType("int");

                    b.Property<bool>("Status")
                        .HasColumnType("bool");

                    b.Property<string>("UserName")
                        .IsRequired()
                        .HasColumnType("nvarchar2(254)")
                        .HasMaxLength(254);

                    b.HasKey("Id");

                    b.HasIndex("AccessId");

                    b.HasIndex("CompanyId");

                    b.HasIndex("ProfileId");

                    b.ToTable("User");
                });

            // The foreign keys to Access, Company and Profile are optional and unchanged by this
            // migration; the HasIndex calls above back them.
            modelBuilder.Entity("Domain.Classes.User", b =>
                {
                    b.HasOne("Domain.Classes.Access", "Access")
                        .WithMany()
                        .HasForeignKey("AccessId");

                    b.HasOne("Domain.Classes.Company", "Company")
                        .WithMany()
                        .HasForeignKey("CompanyId");

                    b.HasOne("Domain.Classes.Profile", "Profile")
                        .WithMany()
                        .HasForeignKey("ProfileId");
                });
        }
    }
}
