/*
 * Renames one column of the Access table between two spellings that differ only in letter case, as
 * an Entity Framework Core migration. Up changes LifelongAccess to LifeLongAccess, and Down
 * restores the earlier spelling, so applying and then reverting leaves the schema as it was.
 * BuildTargetModel describes the whole model as it stands once Up has run, so it must stay in step
 * with the rename.
 */
using System;
using Infra.Context;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace Infra.Migrations
{
    /// <summary>
    /// The DbContext attribute ties this migration to ModelContext. The Migration attribute gives
    /// the id whose leading timestamp fixes its place among the migrations; applied migrations are
    /// recorded by this id, so changing it alters which ones count as applied.
    /// </summary>
    [DbContext(typeof(ModelContext))]
    [Migration("20200513205040_AlteracaoNomePropriedadeAccess")]
    public class AlteracaoNomePropriedadeAccess : Migration
    {
        /// <summary>
        /// Renames in place rather than dropping and re-adding, so the values already stored in the
        /// column are kept.
        /// </summary>
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Arguments are the current name, then the table, then the new name; the two names
            // differ only in the capital L.
            migrationBuilder.RenameColumn("LifelongAccess", "Access", "LifeLongAccess");
        }

        /// <summary>
        /// Exact inverse of Up with the same table and the names swapped, so a rollback returns to
        /// the spelling that AlteracaoUsuarioEmail created.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.RenameColumn("LifeLongAccess", "Access", "LifelongAccess");
        }

        /// <summary>
        /// Matches the snapshot in AlteracaoUsuarioEmail except that the Access flag is spelled
        /// LifeLongAccess here.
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

                    // Must carry the spelling that Up produces, or the recorded model and the real
                    // column disagree.
                    b.Property<bool>("LifeLongAccess")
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

                    // The Profile entity maps to a table named Perfil, so any schema operation on
                    // profiles targets that table name.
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

            // Declares three many-to-one relationships with no navigation back from the principal.
            // Each is optional because its key property is a nullable int, and the indexes
            // declared above cover these keys.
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
