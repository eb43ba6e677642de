/*
 * Maps AccessPermission with an Id key, one related MenuItem and a PermissionRules collection. No
 * inverse navigation or foreign key is named, so EF Core infers both by convention.
 */
using Domain.Classes;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Infra.Mapping
{
    public class AccessPermissionMapping : IEntityTypeConfiguration<AccessPermission>
    {
        public void Configure(EntityTypeBuilder<AccessPermission> builder)
        {
            builder.HasKey(c => c.Id);
            builder.HasOne(c => c.MenuItem);
            builder.HasMany(c => c.PermissionRules);
        }
    }
}
