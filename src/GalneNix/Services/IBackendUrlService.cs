/*
 * Source of backend endpoint addresses: a base URL string plus fixed Uri properties for login,
 * journey, interactions, lessons, programs, presets, data logging, VoIP configuration and quizzes.
 * Methods build the Uris that need parameters: a question by id with optional projection, a lesson
 * by category and hearing device, and app configuration by brand.
 */
using System;

namespace GalneNix.Services
{
    public interface IBackendUrlService
    {
        string BaseUrl { get; }
        Uri LoginUrl { get; }
        Uri JourneyUrl { get; }
        Uri AssignmentRating { get; }
        Uri GetQuestionUrl(int id, bool withProjection = false);
        Uri RegisterDeviceToken { get; }
        Uri WebCodeLogin { get; }
        Uri DailySatisfactionStartQuestion { get; }
        Uri Interactions { get; }
        Uri EducationLessons { get; }
        Uri HearingDeviceProgram { get; }
        Uri HearingDevicePresets { get; }
        Uri ReadInteraction { get; }
        Uri DataLoggingActiveProgram { get; }
        Uri DataLoggingFitbit { get; }
        Uri DataLoggingFitbitCollection { get; }
        Uri DataLoggingActiveProgramCollection { get; }
        Uri DataLoggingAggregated { get; }
        Uri VoipConfigurationPortal { get; }
        Uri VoipConfigurationCxx { get; }
        Uri Questions { get; } 
        Uri PrefittingQuiz { get; }
        Uri GetLesson(string category, string hearingDevice);
        Uri AppConfiguration(string brand);
    }
}
