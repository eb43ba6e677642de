/*
 * Maps DashboardProfile with an Id key and one Profile reference, with the foreign key inferred by
 * convention.
 */
using Domain.Classes;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Infra.Mapping
{
    public class DashboardProfileMapping : IEntityTypeConfiguration<DashboardProfile>
    {
        public void Configure(EntityTypeBuilder<DashboardProfile> builder)
        {
            builder.HasKey(c => c.Id);

            builder.HasOne(c => c.Profile);
        }
    }
}
