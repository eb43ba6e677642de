/*
 * Maps permission rule rows: Id is the key, Rule is optional text capped at 200 characters, and
 * Status is a required column.
 */
using Domain.Classes;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Infra.Mapping;

public class PermissionRuleMapping : IEntityTypeConfiguration<PermissionRule>
{
    public void Configure(EntityTypeBuilder<PermissionRule> builder)
    {
        builder.HasKey(c => c.Id);

        builder.Property(c => c.Rule)
            .HasMaxLength(200);

        builder.Property(c => c.Status)
            .IsRequired();
    }
}
