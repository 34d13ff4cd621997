/*
 * Contract for app-level helpers: reading the current user's id, role and name, exporting lists to
 * Excel bytes both free-form and from templates, converting date strings, validating objects,
 * deriving a birth date from an ID code and an age from a birth date, and decrypting objects.
 */
using Oblalix.Net.Core;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Oblalix.Web.Foundation;

public interface IAppAssistant
{
    CurrentUserInfo GetCurrentUserInfo();

    Guid GetCurrentUserId();

    string GetCurrentAppRole();

    string GetCurrentFullName();

    Task<byte[]> ListToExcelByte<T>(IReadOnlyList<T> collection, int? exportNumber = null,
        string bigTitle = null, List<MergeHeaderInfo> mergeHeaders = null, Dictionary<int, bool> featureStates = null);

    Task<byte[]> ListToExcelByteV2<T>(IReadOnlyList<T> collection, int? exportNumber = null, string bigTitle = null,
        List<MergeHeaderInfo> mergeHeaders = null, Dictionary<int, bool> featureStates = null);

    /// <summary>
    /// The template exports take a template name plus a row and column that both default to 1.
    /// </summary>
    Task<byte[]> ListToExcelByteTemplate<T>(IReadOnlyList<T> collection, int? exportNumber = null,
        Dictionary<int, bool> featureStates = null, string templateName = "", int row = 1, int column = 1);

    Task<byte[]> ListToExcelByteTemplateV2<T>(IReadOnlyList<T> collection, int? exportNumber = null,
        Dictionary<int, bool> featureStates = null, string templateName = "", int row = 1, int column = 1);

    string ConvertChineseDate(string chineseDate);

    string ConvertStandardDate(string standardDate, string format = null);

    Task<string> ValidateObjectAsync(object dto, bool isObjectValidator = false);

    /// <summary>
    /// Returns the optional date together with a string.
    /// </summary>
    Task<(DateTime?, string)> GetDateOfBirthByIdCodeAsync(string idCode);

    int GetAgeByBirthDate(DateOnly birthDate);

    /// <summary>
    /// List and single-object overloads of the same decryption.
    /// </summary>
    List<T> DecryptObject<T>(List<T> objects);
    T DecryptObject<T>(T obj);
}
