/*
 * Maps AICompanyExtension to a fixed table with an Id key and two cost-setting columns.
 */
using Domain.Classes;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Infra.Mapping
{
    public class CompanyExtensionMapping : IEntityTypeConfiguration<AICompanyExtension>
    {
        public void Configure(EntityTypeBuilder<AICompanyExtension> builder)
        {
            // Pins the table name so it does not come from a DbSet or class name by convention.
            builder.ToTable("AICompanyExtension");

            builder.HasKey(c => c.Id);

            builder.Property(c=>c.QueryCostWarningPercentage);
            builder.Property(c=>c.QueryProcessingCostLimit);

        }
    }
}
