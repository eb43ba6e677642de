/*
 * Inserts five languages with fixed ids 1 to 5, awaiting each in turn, in the order Português,
 * English, Deutsch, Français, Español.
 */
using System.Threading.Tasks;
using Domain.Classes;
using Domain.Interfaces;

namespace Domain.DatabaseAiStartup
{
    /// <summary>
    /// Seeds the languages; ids 1 to 5 are the cultures TranslateMessages maps, 1 being the default.
    /// </summary>
    public class LanguageStart
    {
        private readonly ILanguageRepository languageRepository;

        public LanguageStart(ILanguageRepository languageRepository)
        {
            this.languageRepository = languageRepository;
        }

        public async Task Create()
        {
            // Ids are set explicitly, and LanguageRepository.Add keeps them. EmailLayoutStart
            // depends on this, since it reads the row for id n at index n - 1. EventTypeRepository
            // matches translations against Initials by prefix.
            await languageRepository.Add(new Language { Id = 1, Name = "Português", Initials = "pt-BR" });
            await languageRepository.Add(new Language { Id = 2, Name = "English", Initials = "en-US" });
            await languageRepository.Add(new Language { Id = 3, Name = "Deutsch", Initials = "de-DE" });
            await languageRepository.Add(new Language { Id = 4, Name = "Français", Initials = "fr-FR" });
            await languageRepository.Add(new Language { Id = 5, Name = "Español", Initials = "es-ES" });
        }
    }
}
