/*
 * Fetches setting interaction data, with an online variant, and looks up single interactions by
 * nullable id or by interaction id, wrapped in Maybe so absence is explicit.
 */
using System.Threading.Tasks;
using Telravio.Core.Patterns;

namespace GalneNix
{
    public interface ISettingsInteractionDataService
    {
        Task<Models.SettingInteractionsData> GetSettingsDataAsync();

        Task<Maybe<Models.SettingInteraction>> GetSettingInteractionForIdAsync(int? id);

        Task<Models.SettingInteractionsData> GetSettingsDataOnlineAsync();

        Task<Maybe<Models.SettingInteraction>> GetSettingInteractionForSettingInteractionIdAsync(int id);
    }
}
