/*
 * Configures Company with an Id key, required Cnpj and Name, length caps on its connection, SMTP
 * and WMS token text, database defaults for two flags, and one AICompanyExtension reference.
 */
using Domain.Classes;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Infra.Mapping
{
    public class CompanyMapping : IEntityTypeConfiguration<Company>
    {
        public void Configure(EntityTypeBuilder<Company> builder)
        {
            builder.HasKey(c => c.Id);
            // IsRequired makes the column non-nullable, but no length is set, so the column type
            // stays the provider default.
            builder.Property(c => c.Cnpj).IsRequired();
            builder.Property(c => c.ConnectionString).HasMaxLength(2000);
            builder.Property(c => c.Name).IsRequired().HasMaxLength(254);
            builder.Property(c => c.Smtp).HasMaxLength(254);
            builder.Property(c => c.SmtpEmail).HasMaxLength(254);
            builder.Property(c => c.SmtpPassword).HasMaxLength(254);
            // Properties listed without facets map as convention would, with type and nullability
            // taken from the CLR type.
            builder.Property(c => c.SmtpPort);
            builder.Property(c => c.Ssl);
            builder.Property(c => c.Status);
            builder.Property(c => c.Tls);
            builder.Property(c => c.WMSType);
            builder.Property(c => c.TokenWmsAuthentication).HasMaxLength(100);
            // Because the default is false, the bool CLR default, an unset flag and an explicit
            // false store the same value.
            builder.Property(c => c.IsAiSystemAdministrator).HasDefaultValue(false);
            builder.Property(c => c.IsTemplateRepositoryCompany).HasDefaultValue(false);

            builder.HasOne(c => c.AICompanyExtension);
        }
    }
}
