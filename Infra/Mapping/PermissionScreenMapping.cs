/*
 * Maps per-screen permissions: Id is the key and the create, delete, edit and read flags are NOT
 * NULL. Screen is a single reference, and each SubMenu row carries a foreign key back to this row.
 */
using Domain.Classes;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Infra.Mapping;

public class PermissionScreenMapping : IEntityTypeConfiguration<PermissionScreen>
{
    public void Configure(EntityTypeBuilder<PermissionScreen> builder)
    {
        builder.HasKey(c => c.Id);

        builder.Property(c => c.CanCreate)
            .IsRequired();

        builder.Property(c => c.CanDelete)
            .IsRequired();

        builder.Property(c => c.CanEdit)
            .IsRequired();

        builder.Property(c => c.CanRead)
            .IsRequired();

        builder.HasMany(c => c.SubMenu);

        builder.HasOne(c => c.Screen);
    }
}
