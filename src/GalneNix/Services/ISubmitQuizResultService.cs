/*
 * Posts a quiz rating with its chosen options, either for an assignment URI or as a satisfaction
 * result.
 */
namespace GalneNix.Services
{
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using Models;

    public interface ISubmitQuizResultService
    {
        Task PostAssignmentResult(int rating, List<Option> options, string assigmentUri);

        Task PostSatisfactionResult(int rating, List<Option> options);
    }
}
