/*
 * Turns typed lists into Excel bytes, reads the caller's identity from ICurrentUser, validates
 * DTOs into one message string, wraps DateHelper date routines and decrypts marked string
 * properties in place. Each export first flattens the list into a DataTable with XmlExcelHelper,
 * then hands it to a helper writer and copies the resulting stream to a byte array. The template
 * variants also resolve a template path under Settings:FileSavePath. Decryption shares one static
 * per-type property cache across all instances, so the reflection scan for a given T runs once per
 * process.
 */
using Oblalix.Net.Core;
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Volo.Abp;
using Volo.Abp.DependencyInjection;
using Volo.Abp.DistributedLocking;
using Volo.Abp.Security.Encryption;
using Volo.Abp.Users;
using Volo.Abp.Validation;

namespace Oblalix.Web.Foundation;

/// <summary>
/// 应用辅助类
/// 提供应用相关的辅助功能，包括Excel导出、当前用户信息获取等
/// </summary>
public class AppAssistant : IAppAssistant, ITransientDependency
{
    private readonly IAbpDistributedLock _distributedLock;
    private readonly ICurrentUser _currentUser;
    private readonly IObjectValidator _objectValidator;
    private readonly IStringEncryptionService _stringEncryptionService;
    /// <summary>
    /// Source of Settings:FileSavePath, the root under which the template exports look for an
    /// ExportTemplate folder.
    /// </summary>
    private readonly Microsoft.Extensions.Configuration.IConfiguration _configuration;

    /// <summary>
    /// 构造函数
    /// </summary>
    public AppAssistant(
        IAbpDistributedLock distributedLock,
        ICurrentUser currentUser,
        IObjectValidator objectValidator
, IStringEncryptionService stringEncryptionService, Microsoft.Extensions.Configuration.IConfiguration configuration)
    {
        _distributedLock = distributedLock;
        _currentUser = currentUser;
        _objectValidator = objectValidator;
        _stringEncryptionService = stringEncryptionService;
        _configuration = configuration;
    }

    /// <summary>
    /// 将集合转换为Excel字节数组
    /// </summary>
    /// <typeparam name="T">集合元素类型</typeparam>
    /// <param name="collection">要导出的集合</param>
    /// <param name="exportNumber">导出数量限制</param>
    /// <param name="bigTitle">大标题</param>
    /// <param name="mergeHeaders">合并表头信息</param>
    /// <param name="featureStates">功能状态列映射</param>
    /// <returns>Excel文件字节数组</returns>
    public async Task<byte[]> ListToExcelByte<T>(IReadOnlyList<T> collection, int? exportNumber = null,
        string bigTitle = null, List<MergeHeaderInfo> mergeHeaders = null, Dictionary<int, bool> featureStates = null)
    {
        // exportNumber and featureStates go only to the DataTable step, while the title and merge
        // headers only shape the written sheet, which is always named Sheet1.
        var dt = XmlExcelHelper.Instance.ListToDataTable<T>(collection, exportNumber, featureStates);
        var stream =
            await XmlExcelHelper.Instance.DataTableToExcelAsync(XmlExcelHelper.MemoryStreamPath, dt, "Sheet1", false, true,
                mergeHeaders, bigTitle);
        // Copies the helper's stream contents into a new array, so the caller receives bytes
        // rather than the stream.
        return stream.ToArray();

    }
    /// <summary>
    /// Same pipeline and arguments as ListToExcelByte; the only difference is the
    /// DataTableToExcelV2Async writer.
    /// </summary>
    public async Task<byte[]> ListToExcelByteV2<T>(IReadOnlyList<T> collection, int? exportNumber = null,
        string bigTitle = null, List<MergeHeaderInfo> mergeHeaders = null, Dictionary<int, bool> featureStates = null)
    {
        var dt = XmlExcelHelper.Instance.ListToDataTable<T>(collection, exportNumber, featureStates);
        var stream =
            await XmlExcelHelper.Instance.DataTableToExcelV2Async(XmlExcelHelper.MemoryStreamPath, dt, "Sheet1", false, true,
                mergeHeaders, bigTitle);
        return stream.ToArray();

    }

    /// <summary>
    /// Fills a template instead of building a sheet from scratch. Row and column, both defaulting
    /// to 1, are passed through to the helper, and templateName selects the entry beneath the
    /// template root.
    /// </summary>
    public async Task<byte[]> ListToExcelByteTemplate<T>(IReadOnlyList<T> collection, int? exportNumber = null,Dictionary<int, bool> featureStates = null,string templateName="",int row=1,int column=1)
    {
        // The DataTable is built before the configuration check, so a missing setting still costs
        // the full list conversion before the method fails.
        var dt = XmlExcelHelper.Instance.ListToDataTable<T>(collection, exportNumber, featureStates);
        var filePath = _configuration["Settings:FileSavePath"];

        // A null, empty or whitespace-only setting stops the export with a user-facing error
        // instead of combining a bad root path.
        if (string.IsNullOrWhiteSpace(filePath))
        {
            throw new UserFriendlyException("Settings:FileSavePath 未配置");
        }

        var baseDir = @"ExportTemplate";
        // For FileSavePath "D:\files" and templateName "orders.xlsx" this yields
        // "D:\files\ExportTemplate\orders.xlsx" on Windows.
        var targetDir = System.IO.Path.Combine(filePath, baseDir, templateName);
        var stream =
            await XmlExcelHelper.Instance.DataTableToExcelTemplateAsync(XmlExcelHelper.MemoryStreamPath, dt, "Sheet1"
                , targetDir
                , row,column);
        return stream.ToArray();

    }
    /// <summary>
    /// Mirrors ListToExcelByteTemplate step for step, including the configuration check, and
    /// differs only in calling DataTableToExcelTemplateV2Async.
    /// </summary>
    public async Task<byte[]> ListToExcelByteTemplateV2<T>(IReadOnlyList<T> collection, int? exportNumber = null,Dictionary<int, bool> featureStates = null,string templateName="",int row=1,int column=1)
    {
        var dt = XmlExcelHelper.Instance.ListToDataTable<T>(collection, exportNumber, featureStates);
        var filePath = _configuration["Settings:FileSavePath"];

        if (string.IsNullOrWhiteSpace(filePath))
        {
            throw new UserFriendlyException("Settings:FileSavePath 未配置");
        }

        var baseDir = @"ExportTemplate";
        var targetDir = System.IO.Path.Combine(filePath, baseDir, templateName);
        var stream =
            await XmlExcelHelper.Instance.DataTableToExcelTemplateV2Async(XmlExcelHelper.MemoryStreamPath, dt, "Sheet1"
                , targetDir
                , row,column);
        return stream.ToArray();
    }

    /// <summary>
    /// 获取当前用户信息
    /// </summary>
    /// <returns>当前用户信息</returns>
    public CurrentUserInfo GetCurrentUserInfo() =>
        new CurrentUserInfo {
            UserId = _currentUser.GetId(),
            TenantId = _currentUser.TenantId,
            UserName = _currentUser.UserName,
            PhoneNumber = _currentUser.PhoneNumber,
            Email = _currentUser.Email,
            FullName = _currentUser.Name,
            AppRoleType = GetCurrentAppRole()
        };

    /// <summary>
    /// 获取当前用户ID
    /// </summary>
    /// <returns>用户ID</returns>
    public Guid GetCurrentUserId() => _currentUser.GetId();

    /// <summary>
    /// 获取当前用户应用角色
    /// </summary>
    /// <returns>应用角色ID</returns>
    public string GetCurrentAppRole() => _currentUser.FindClaim("app_role_id")?.Value;

    /// <summary>
    /// 获取当前用户姓名
    /// </summary>
    /// <returns>用户姓名</returns>
    public string GetCurrentFullName() => _currentUser.Name;

    /// <summary>
    /// 验证对象是否通过验证
    /// </summary>
    /// <param name="dto">待验证的数据传输对象</param>
    /// <param name="isObjectValidator">是否为验证对象</param>
    /// <returns>验证错误消息，如果验证通过则返回null</returns>
    public async Task<string?> ValidateObjectAsync(object dto, bool isObjectValidator = false)
    {
        // Collects messages from whichever validator runs; an empty list at the end means the
        // object passed.
        var messages = new List<string>();

        // The default mode uses DataAnnotations directly and does not throw for invalid input,
        // while the ABP mode relies on IObjectValidator throwing AbpValidationException.
        if (!isObjectValidator)
        {
            var results = new List<ValidationResult>();
            var context = new ValidationContext(dto);
            // Passing true checks every validation attribute, not only Required, so range and
            // length rules are reported too.
            var valid = Validator.TryValidateObject(dto, context, results, true);
            if (!valid)
            {
                // Blank messages are dropped and the rest trimmed; messages added in the ABP
                // branch below are not trimmed.
                messages.AddRange(results.Where(r => !string.IsNullOrWhiteSpace(r.ErrorMessage))
                    .Select(r => r.ErrorMessage!.Trim()));
            }
        }
        else
        {
            try
            {
                // Only AbpValidationException is caught; any other exception from the validator
                // propagates to the caller.
                await _objectValidator.ValidateAsync(dto);
            }
            catch (AbpValidationException ex)
            {
                // 获取验证错误信息
                var validationErrorsProperty = ex.GetType().GetProperty("ValidationErrors");
                // ValidationErrors is read by reflection. If the property is missing or its value
                // is not enumerable, nothing is collected and the exception-message fallback
                // applies.
                if (validationErrorsProperty != null)
                {
                    var validationErrors = validationErrorsProperty.GetValue(ex) as System.Collections.IEnumerable;
                    if (validationErrors != null)
                    {
                        foreach (var error in validationErrors)
                        {
                            if (error != null)
                            {
                                // ValidationResult entries contribute only a non-blank
                                // ErrorMessage; entries of any other type contribute their
                                // ToString text.
                                if (error is System.ComponentModel.DataAnnotations.ValidationResult validationResult)
                                {
                                    if (!string.IsNullOrWhiteSpace(validationResult.ErrorMessage))
                                    {
                                        messages.Add(validationResult.ErrorMessage);
                                    }
                                }
                                else
                                {
                                    messages.Add(error.ToString() ?? string.Empty);
                                }
                            }
                        }
                    }
                }

                // 如果没有获取到详细的验证错误，使用异常消息
                if (!messages.Any())
                {
                    // Ensures a failed ABP validation never returns null, which callers read as
                    // success.
                    messages.Add(ex.Message);
                }
            }
        }

        // Null signals that validation passed.
        if (!messages.Any())
        {
            return null;
        }

        // Errors "Name is required" and "Age out of range" give "Name is required;Age out of
        // range". Blank entries are removed only here, so if nothing but blank text was collected
        // the result is an empty string, not null.
        return string.Join(";", messages.Where(m => !string.IsNullOrWhiteSpace(m)));
    }

    /// <summary>
    /// 通过身份证号获取出生日期
    /// </summary>
    /// <param name="idCode">身份证号</param>
    /// <returns>出生日期与错误信息元组</returns>
    public async Task<(DateTime?, string)> GetDateOfBirthByIdCodeAsync(string idCode)
    {
        try
        {
            var (birthDate, error) = DateHelper.GetDateOfBirthByIdCode(idCode);
            // The helper is synchronous; Task.FromResult only fits the async signature and adds no
            // asynchronous work.
            return await Task.FromResult((birthDate, error));
        }
        catch (System.ArgumentException ex)
        {
            // An ArgumentException from the helper becomes a user-facing exception with the same
            // message, while errors the helper reports through the tuple are returned as they are.
            throw new UserFriendlyException(ex.Message);
        }
    }
    
    /// <summary>
    /// 根据出生日期计算年龄
    /// </summary>
    /// <param name="birthDate">出生日期</param>
    /// <returns>年龄（周岁）</returns>
    public int GetAgeByBirthDate(DateOnly birthDate)
    {
        return DateHelper.GetAgeByBirthDate(birthDate);
    }
    
    /// <summary>
    /// 转换中文日期为数字日期
    /// </summary>
    /// <param name="chineseDate">中文日期</param>
    /// <returns>数字日期</returns>
    public string ConvertChineseDate(string chineseDate)
    {
        return DateHelper.ConvertChineseDate(chineseDate);
    }
    /// <summary>
    /// The format argument, possibly null, is passed straight to DateHelper.ConvertStandardDate.
    /// </summary>
    public string ConvertStandardDate(string standardDate, string format = null)
    {
        return DateHelper.ConvertStandardDate(standardDate, format);
    }

    /// <summary>
    /// Static, so every transient instance and both DecryptObject overloads share it. It is keyed
    /// by the compile-time type T, and each entry holds that type's decryptable properties.
    /// </summary>
    private static readonly ConcurrentDictionary<Type, PropertyInfo[]> _decryptPropsCache = new();
 
    /// <summary>
    /// 解密对象集合中的所有带有 Oblalix.Net.Core.EncryptionAttribute 的字符串属性
    /// </summary>
    /// <typeparam name="T">对象类型</typeparam>
    /// <param name="objects">待解密的对象集合</param>
    /// <returns>解密后的对象集合</returns>
    public List<T> DecryptObject<T>(List<T> objects)
    {
        // A null or empty input yields a new empty list, never null; only in this case is the
        // returned list a different instance.
        if (objects == null || objects.Count == 0)
            return new List<T>();
 
        // The lookup uses T, not each element's runtime type, so properties declared only on a
        // subclass of T are not decrypted.
        var type = typeof(T);
        // 同类型只反射一次
        var props = _decryptPropsCache.GetOrAdd(type, t =>
            t.GetProperties(BindingFlags.Public | BindingFlags.Instance)
             .Where(p => p.CanRead && p.CanWrite
                      && p.PropertyType == typeof(string)
                      && p.GetIndexParameters().Length == 0
                      && p.IsDefined(typeof(Oblalix.Net.Core.EncryptionAttribute), inherit: true))
             .ToArray());
 
        // With no marked properties the list is returned untouched.
        if (props == null || props.Length == 0)
            return objects;
 
        foreach (var obj in objects)
        {
            // Null elements are skipped and stay in the list.
            if (obj is null)
                continue;
 
            foreach (var prop in props)
            {
                try
                {
                    // Null, empty or whitespace values are left as they are. A getter that throws
                    // is absorbed by the outer catch, and the loop moves to the next property.
                    if (prop.GetValue(obj) is not string plain || string.IsNullOrWhiteSpace(plain))
                        continue;
 
                    try
                    {
                        var decrypted = _stringEncryptionService.Decrypt(plain);
                        // The value is written back only when decryption produced different text,
                        // so a value that decrypts to itself triggers no setter call. A Decrypt
                        // failure leaves the stored value unchanged.
                        if (decrypted is not null && decrypted != plain)
                            prop.SetValue(obj, decrypted);
                    }
                    catch
                    {
                    }
                }
                catch
                {
                }
            }
        }
 
        // The same list is returned with its elements modified in place.
        return objects;
    }
 
    /// <summary>
    /// 解密单个对象中的所有带有 Oblalix.Net.Core.EncryptionAttribute 的字符串属性
    /// 与 DecryptObject(List<T>) 对应的单体重载。
    /// </summary>
    /// <typeparam name="T">对象类型</typeparam>
    /// <param name="obj">待解密的对象</param>
    /// <returns>解密后的对象</returns>
    public T DecryptObject<T>(T obj)
    {
        // A null object is returned as is.
        if (obj is null)
            return obj;
 
        var type = typeof(T);
        // This selection predicate must stay identical to the list overload's, because whichever
        // overload first sees a type fills the shared cache entry that both then use.
        var props = _decryptPropsCache.GetOrAdd(type, t =>
            t.GetProperties(BindingFlags.Public | BindingFlags.Instance)
             .Where(p => p.CanRead && p.CanWrite
                      && p.PropertyType == typeof(string)
                      && p.GetIndexParameters().Length == 0
                      && p.IsDefined(typeof(Oblalix.Net.Core.EncryptionAttribute), inherit: true))
             .ToArray());
 
        // With no marked properties the object is returned untouched.
        if (props == null || props.Length == 0)
            return obj;
 
        // Each property is handled independently under the same rules as the list overload: blank
        // values are skipped, exceptions are absorbed, and a write happens only when the decrypted
        // text differs.
        foreach (var prop in props)
        {
            try
            {
                if (prop.GetValue(obj) is not string plain || string.IsNullOrWhiteSpace(plain))
                    continue;
 
                try
                {
                    var decrypted = _stringEncryptionService.Decrypt(plain);
                    if (decrypted is not null && decrypted != plain)
                        prop.SetValue(obj, decrypted);
                }
                catch
                {
                }
            }
            catch
            {
            }
        }
 
        // The same instance is returned after the in-place changes.
        return obj;
    }
}
