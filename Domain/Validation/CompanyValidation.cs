/*
 * Rules for a company: SmtpEmail must look like an email address, and Name must not be null.
 */
using Domain.Classes;
using FluentValidation;

namespace Domain.Validation
{
    public class CompanyValidation : AbstractValidator<Company>
    {
        public CompanyValidation()
        {
            RuleFor(c => c.SmtpEmail).EmailAddress().WithMessage("Email inválido");
            RuleFor(a => a.Name).NotNull().WithMessage("Companyname é obrigatório!");
        }
    }



}
