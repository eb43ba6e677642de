/*
 * Declares message translation storage keyed by a language string: list by language, lookup by
 * language and message id, insert and update.
 */
using Domain.Classes;

namespace Domain.Interfaces
{
    public interface IMessageTranslationRepository
    {
        Task<IEnumerable<MessageTranslation>> SelectForLanguage(string language);
        Task<MessageTranslation> SelectForLanguageAndIdMessage(string language, int idMessage);
        Task<MessageTranslation> Add(MessageTranslation messageTranslation);
        Task<MessageTranslation> Update(MessageTranslation messageTranslation);
    }
}
