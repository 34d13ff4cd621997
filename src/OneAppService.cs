/*
 * Generic base for CRUD application services over an ABP repository: subclasses supply the entity,
 * DTO and input types and inherit filtered paged listing, id-list lookups, cloning, single and
 * bulk deletes that choose hard or soft per entity, bulk inserts and updates, Excel export and
 * import, and a transaction wrapper. Queries start from Repository.GetQueryableAsync, are narrowed
 * by Dynamic LINQ predicate strings and are mapped to DTOs through ObjectMapper. Export runs
 * GetListAsync, writes a temporary workbook into a data folder, returns its bytes and deletes the
 * file. Import reads a workbook from that same folder, stamps TenantId and UniqueId columns and
 * sends the rows into CreateManyDataAsync. Helper services are pulled lazily from
 * LazyServiceProvider.
 */
using System.Data;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using Volo.Abp;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Application.Services;
using Volo.Abp.Domain.Entities;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.SimpleStateChecking;
using Volo.Abp.EventBus.Distributed;
using Volo.Abp.Linq;
using Volo.Abp.Uow;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Linq.Dynamic.Core;
using System.Threading.Tasks;
using Microsoft.Extensions.Localization;
using Volo.Abp.Security.Encryption;
using Volo.Abp.VirtualFileSystem;
using Oblalix.Net.Core;


namespace Oblalix.Web.Foundation
{
    /// <summary>
    /// TEntity must implement ISoftDelete so each delete can choose between
    /// Repository.HardDeleteAsync and the soft Repository.DeleteAsync. Both output DTOs share the
    /// entity's TKey, so id lists carry across.
    /// </summary>
    public abstract class OneAppService<TEntity, TGetOutputDto, TGetListOutputDto, TKey, TGetListInput, TCreateInput, TUpdateInput>
        : 
        CrudAppService<TEntity, TGetOutputDto, TGetListOutputDto, TKey, TGetListInput, TCreateInput, TUpdateInput>,
        IOneAppService<TGetOutputDto, TGetListOutputDto, TKey, TGetListInput, TCreateInput, TUpdateInput>
        where TEntity : class, IEntity<TKey>, ISoftDelete
        where TGetOutputDto : IEntityDto<TKey>
        where TGetListOutputDto : IEntityDto<TKey>
    {
        #region 后台总方法

        /// <summary>
        /// 帮助类
        /// </summary>
        public IAppHelper AppHelper
        {
            // Resolved through LazyServiceProvider on access rather than injected through the
            // constructor, so derived services keep a constructor that takes only the repository;
            // the helper properties below work the same way.
            get => LazyServiceProvider.LazyGetRequiredService<IAppHelper>();
        }

        /// <summary>
        /// 帮助类
        /// </summary>
        public IFakeHelper FakeHelper
        {
            get => LazyServiceProvider.LazyGetRequiredService<IFakeHelper>();
        }

        /// <summary>
        /// 帮助类
        /// </summary>
        protected ILookupFilterHelper LookupFilterHelper
        {
            get => LazyServiceProvider.LazyGetRequiredService<ILookupFilterHelper>();
        }

        /// <summary>
        /// 事件总线
        /// </summary>
        protected IDistributedEventBus DistributedEventBus
            => LazyServiceProvider.LazyGetRequiredService<IDistributedEventBus>();

        /// <summary>
        /// 文件服务
        /// </summary>
        public IVirtualFileProvider VirtualFileProvider
        {
            get => LazyServiceProvider.LazyGetRequiredService<IVirtualFileProvider>();
        }

        #endregion

        /// <summary>
        /// 菜单权限设定
        /// </summary>
        protected virtual string MenuPolicyName { get; set; }

        protected OneAppService(IRepository<TEntity, TKey> repository)
            : base(repository)
        {
        }

        /// <summary>
        /// Maps the whole list in one ObjectMapper call, so a TEntity to TGetOutputDto mapping must
        /// be registered; the list-output path goes through MapToGetListOutputDtosAsync instead.
        /// </summary>
        protected virtual List<TGetOutputDto> MapToGetOutputDtoList(List<TEntity> entities)
        {
            return ObjectMapper.Map<List<TEntity>, List<TGetOutputDto>>(entities);
        }

        #region 基础数据库操作

        /// <summary>
        /// 分页查询
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        [HttpPost]
        [RemoteService(isEnabled: false)]
        public override async Task<PagedResultDto<TGetListOutputDto>> GetListAsync(TGetListInput input)
        {
            // The list policy is checked before the query is built.
            await CheckGetListPolicyAsync();
            var query = await this.Repository.GetQueryableAsync();
            // An input implementing IKeywordLookupInput contributes a raw Dynamic LINQ predicate
            // string plus an AndFilter. Each non-blank one becomes its own Where, so they combine
            // with AND.
            if (input is IKeywordLookupInput keywordLookupInput)
            {
                if (keywordLookupInput.Predicate.IsNullOrWhiteSpace() == false)
                    query = query.Where(keywordLookupInput.Predicate.Trim());

                if (keywordLookupInput.AndFilter != null)
                {
                    // The AndFilter is turned into a predicate string by LookupFilterHelper; a
                    // blank result adds no condition.
                    var filterPredicate = await LookupFilterHelper.AndFilterToPredicate(keywordLookupInput.AndFilter);
                    if (!string.IsNullOrWhiteSpace(filterPredicate))
                        query = query.Where(filterPredicate.Trim());
                }
            }

            // IKeywordLookup is tested separately, so an input implementing it adds its trimmed
            // Predicate as a further Where on top of anything applied above.
            if (input is IKeywordLookup keywordLookup && keywordLookup.Predicate.IsNullOrWhiteSpace() == false)
                query = query.Where(keywordLookup.Predicate.Trim());

            // Counts the filtered rows before sorting and paging, so TotalCount covers all
            // matches, not just the page. When it is 0, the data query is skipped and Items is an
            // empty list.
            var totalCount = await AsyncExecuter.CountAsync(query);
            List<TGetListOutputDto> dtos = [];
            if (totalCount > 0)
            {
                //保证每次查询出来的数据顺序一致，如果查询条件里有排序，按查询条件的排序，如果没有按照创建时间倒序
                if (input is ISortedResultRequest sortedInput)
                {
                    // A blank Sorting falls back to "CreationTime desc", which Dynamic LINQ
                    // resolves by name, so TEntity needs that property. Otherwise the Sorting text
                    // is parsed as an ordering such as "Name asc".
                    query = sortedInput.Sorting.IsNullOrWhiteSpace() ? query.OrderBy("CreationTime desc") : query.OrderBy(sortedInput.Sorting);
                }

                // The base CrudAppService hooks run afterwards, so an ApplySorting override can
                // replace the order set above, and ApplyPaging takes skip and take from the input.
                query = ApplySorting(query, input);
                query = ApplyPaging(query, input);
                var entities = await AsyncExecuter.ToListAsync(query);
                dtos = await MapToGetListOutputDtosAsync(entities);
            }

            return new PagedResultDto<TGetListOutputDto>(
                totalCount,
                dtos
            );
        }

        /// <summary>
        /// 重写查询方式，直接查询所有数据
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        [RemoteService(isEnabled: false)]
        public virtual async Task<List<TGetListOutputDto>> GetListNopagedAsync()
        {
            // 获取查询对象
            var query = await Repository.GetQueryableAsync();

            // 获取总数
            var totalCount = await AsyncExecuter.CountAsync(query);
            // Loads every row the repository exposes, with no filter, ordering or paging. The
            // count only serves to skip the data query on an empty table.
            List<TGetListOutputDto> dtos = [];

            if (totalCount > 0)
            {
                var entities = await AsyncExecuter.ToListAsync(query);

                dtos = await MapToGetListOutputDtosAsync(entities);
            }

            // 返回结果
            return dtos;
        }

        /// <summary>
        /// 获取单个实体
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        [HttpGet]
        [RemoteService(isEnabled: false)]
        public override async Task<TGetOutputDto> GetAsync(TKey id)
        {
            // Only delegates to the base implementation; the override exists so the attributes
            // above set the HTTP verb and remote exposure.
            return await base.GetAsync(id);
        }

        /// <summary>
        /// 获取单个明细
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        /// <exception cref="UserFriendlyException"></exception>
        [HttpGet]
        [RemoteService(isEnabled: false)]
        public virtual async Task<OptionalResult<TUpdateInput>> GetUpdateInputAsync(TKey id)
        {
            // Always throws a UserFriendlyException, so a derived service must override this for
            // the detail endpoint to return anything.
            await Task.CompletedTask;
            throw new UserFriendlyException("获取明细没有实现");
        }

        /// <summary>
        /// 进行id数组查询
        /// </summary>
        /// <param name="ids"></param>
        /// <returns></returns>
        [HttpPost]
        [RemoteService(isEnabled: false)]
        public virtual async Task<List<TGetListOutputDto>> GetListByMultipleIdAsync(IEnumerable<TKey> ids)
        {
            List<TGetListOutputDto> dtolist = [];
            // A null id list yields an empty list rather than an exception. An empty list produces
            // a query with an empty Contains and so no rows.
            if (ids == null)
            {
                return dtolist;
            }

            var query = await Repository.GetQueryableAsync();
            // Ids with no matching row are simply absent from the result, and rows come back in
            // database order, not in the order of ids.
            query = query.Where(x => ids.Contains(x.Id));

            var entities = await AsyncExecuter.ToListAsync(query);
            if (entities != null)
            {
                dtolist = await MapToGetListOutputDtosAsync(entities);
            }

            return dtolist;
        }

        /// <summary>
        /// 复制实体
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        [RemoteService(isEnabled: false)]
        [HttpGet]
        public virtual async Task<TGetOutputDto> CloneItemAsync(TKey id)
        {
            // Reading through GetAsync and creating through CreateAsync reuses the base policy
            // checks and mapping, so the copy is built from the output DTO rather than from the
            // entity.
            var result = await GetAsync(id);
            TCreateInput input = ObjectMapper.Map<TGetOutputDto, TCreateInput>(result);
            if (input is IStandardDto standardDto)
            {
                // A fresh UniqueId is drawn so the copy does not share the source's identifier.
                standardDto.UniqueId = await this.AppHelper.CreateUniqueIdAsync();
            }

            if (input is ICanSetIdDto model)
            {
                // Clearing the Id to Guid.Empty on ICanSetIdDto inputs keeps the source row's key
                // out of CreateAsync.
                model.Id = Guid.Empty;
            }
            return await CreateAsync(input);
        }

        /// <summary>
        /// 是否硬删除
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        protected virtual Task<bool> ShouldHardDeleteAsync(TEntity entity)
        {
            // 默认实现：返回true（硬删除）
            return Task.FromResult(true);
        }

        /// <summary>
        /// 删除实体
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        [RemoteService(isEnabled: true)]
        [HttpDelete]
        public override async Task DeleteAsync(TKey id)
        {
            await CheckDeletePolicyAsync();

            // An unknown id fails in the repository lookup before any delete is attempted.
            var entity = await GetEntityByIdAsync(id);

            // 判断物理删除还是逻辑删除
            var isHardDelete = await ShouldHardDeleteAsync(entity);

            // ShouldHardDeleteAsync returns true unless overridden, so by default rows are
            // physically removed. An override returning false routes through
            // Repository.DeleteAsync, which for ISoftDelete entities marks them deleted instead.
            if (isHardDelete)
            {
                await Repository.HardDeleteAsync(entity);
            }
            else
            {
                await Repository.DeleteAsync(entity);
            }
        }

        /// <summary>
        /// 批量删除
        /// </summary>
        /// <param name="ids"></param>
        /// <returns></returns>
        /// <exception cref="ArgumentNullException"></exception>
        [HttpPost]
        [RemoteService(isEnabled: true)]
        public virtual async Task<int> DeleteManyAsync(IEnumerable<TKey> ids)
        {
            await CheckDeletePolicyAsync();
            // The policy check comes before the null check, so an unauthorized caller gets the
            // policy error even when passing null.
            ArgumentNullException.ThrowIfNull(ids);
            // Duplicates are removed so each entity is loaded and deleted once; an empty list
            // returns 0 without touching the repository.
            var idList = ids.Distinct().ToList();
            if (idList.Count == 0)
            {
                return 0;
            }

            var queryable = await Repository.GetQueryableAsync();
            // All matching entities are loaded in one query so ShouldHardDeleteAsync can inspect
            // each one.
            var entities = await AsyncExecuter.ToListAsync(
               queryable.Where(e => idList.Contains(e.Id))
           );

            var deletedCount = 0;
            foreach (var entity in entities)
            {
                // 判断物理删除还是逻辑删除
                var isHardDelete = await ShouldHardDeleteAsync(entity);

                if (isHardDelete)
                {
                    await Repository.HardDeleteAsync(entity);
                }
                else
                {
                    await Repository.DeleteAsync(entity);
                }
                // Counts only entities that were found. Ids [a, a, b] with b missing become [a,
                // b], load one entity and return 1.
                deletedCount++;
            }
            return deletedCount;

        }

        /// <summary>
        /// 批量插入
        /// </summary>
        /// <param name="createInputs"></param>
        /// <returns></returns>
        [HttpPost]
        [RemoteService(isEnabled: true)]
        public virtual async Task<int> CreateManyItemAsync(IEnumerable<TCreateInput> createInputs)
        {
            await CheckCreatePolicyAsync();
            // Maps inputs straight to entities, bypassing CreateAsync, so the tenant id is stamped
            // here by hand when a tenant is active.
            var entities = ObjectMapper.Map<IEnumerable<TCreateInput>, IEnumerable<TEntity>>(createInputs);

            // With no current tenant, entities keep whatever TenantId the mapping produced.
            if (CurrentTenant?.Id != null)
            {
                foreach (var entity in entities)
                {
                    TryToSetTenantId(entity);
                }
            }
            // autoSave: true writes the batch immediately; the return value is the number of
            // mapped entities.
            await Repository.InsertManyAsync(entities, autoSave: true);
            return entities.Count();
        }

        /// <summary>
        /// 批量插入
        /// </summary>
        /// <param name="createInputs"></param>
        /// <returns></returns>
        [HttpPost]
        [RemoteService(isEnabled: true)]
        public virtual async Task<int> CreateManyDataAsync(IEnumerable<TGetOutputDto> createInputs)
        {
            await CheckCreatePolicyAsync();
            // Same steps as CreateManyItemAsync, starting from output DTOs. ImportExcelAsync feeds
            // its converted rows here, so the create policy is checked a second time on import.
            var entities = ObjectMapper.Map<IEnumerable<TGetOutputDto>, IEnumerable<TEntity>>(createInputs);

            if (CurrentTenant?.Id != null)
            {
                foreach (var entity in entities)
                {
                    TryToSetTenantId(entity);
                }
            }
            await Repository.InsertManyAsync(entities, autoSave: true);
            return entities.Count();
        }

        /// <summary>
        /// 批量修改
        /// </summary>
        /// <param name="outputDtos"></param>
        /// <returns></returns>
        [HttpPut]
        [RemoteService(isEnabled: false)]
        public virtual async Task<int> UpdateManyOutputAsync(IEnumerable<TGetOutputDto> outputDtos)
        {
            var entities = ObjectMapper.Map<IEnumerable<TGetOutputDto>, IEnumerable<TEntity>>(outputDtos);

            if (CurrentTenant?.Id != null)
            {
                foreach (var entity in entities)
                {
                    TryToSetTenantId(entity);
                }
            }
            // autoSave: false defers the write until the current unit of work completes, for
            // example one opened by TryTransactionAsync. The count returned is of entities queued,
            // not rows confirmed.
            await Repository.UpdateManyAsync(entities, autoSave: false);
            return entities.Count();
        }

        /// <summary>
        /// 批量修改
        /// </summary>
        /// <param name="listOutputs"></param>
        /// <returns></returns>
        [HttpPut]
        [RemoteService(isEnabled: false)]
        public virtual async Task<int> UpdateManyListAsync(IEnumerable<TGetListOutputDto> listOutputs)
        {
            // Same as UpdateManyOutputAsync, but from list DTOs, which need their own mapping to
            // TEntity.
            var entities = ObjectMapper.Map<IEnumerable<TGetListOutputDto>, IEnumerable<TEntity>>(listOutputs);

            if (CurrentTenant?.Id != null)
            {
                foreach (var entity in entities)
                {
                    TryToSetTenantId(entity);
                }
            }
            await Repository.UpdateManyAsync(entities, autoSave: false);
            return entities.Count();
        }

        #endregion

        #region excel读写

        /// <summary>
        /// 导出Excel
        /// </summary>
        /// <param name="input">查询参数数据</param>
        /// <param name="fileName">保存到本地磁盘</param>
        /// <param name="isColumnWritten">是否写入列名</param>
        /// <returns></returns>
        /// <exception cref="UserFriendlyException"></exception>
        [HttpPost]
        [RemoteService(isEnabled: true)]
        public virtual async Task<byte[]> DownloadExcelAsync(TGetListInput input, string fileName, bool isColumnWritten = true)
        {
            if (input == null)
                throw new UserFriendlyException("输入参数不能为空");

            // A blank fileName is replaced by a generated one, so callers may omit it.
            if (string.IsNullOrWhiteSpace(fileName))
            {
                fileName = await CreateExportFileNameAsync();
            }

            var baseFolder = GetDataFolder();
            // fileName is resolved against the data folder and normalized, and the relative path
            // back from that folder decides acceptance. "../x.xlsx" gives ".." plus a separator
            // and is rejected, as are ".", ".." and rooted results; "report.xlsx" gives itself and
            // passes.
            var filePath = Path.GetFullPath(Path.Combine(baseFolder, fileName));
            var relativePath = Path.GetRelativePath(baseFolder, filePath);
            if (relativePath == "."
                || relativePath == ".."
                || relativePath.StartsWith(".." + Path.DirectorySeparatorChar)
                || relativePath.StartsWith(".." + Path.AltDirectorySeparatorChar)
                || Path.IsPathRooted(relativePath))
            {
                throw new UserFriendlyException("文件名无效");
            }
            // Validation happens before the try, so a rejected name never reaches the finally that
            // deletes filePath. The export reuses GetListAsync, so it applies the same filters,
            // sorting and paging and exports only the requested page.
            try
            {
                // 从数据库获取数据
                PagedResultDto<TGetListOutputDto> result = await GetListAsync(input);


                // 转换为DataTable
                DataTable dataTable = XmlExcelHelper.Instance.ListToDataTable(result.Items);

                // 生成Excel文件
                await GenerateExcelFileAsync(filePath, dataTable, isColumnWritten);

                // 读取文件内容
                return await ReadFileContentsAsync(filePath);
            }
            catch (Exception ex)
            {
                // Every failure, including the UserFriendlyExceptions from ReadFileContentsAsync,
                // is rethrown with its message behind a fixed prefix.
                throw new UserFriendlyException($"文件下载异常: {ex.Message}");
            }
            finally
            {
                // 清理临时文件
                DeleteFileIfExists(filePath);
            }
        }
        private async Task<string> CreateExportFileNameAsync()
        {
            // Combines the output DTO type name, a fixed suffix, a fresh unique id and the .xlsx
            // extension, so separate exports get distinct temporary files.
            return typeof(TGetOutputDto).Name + "导出_" + await AppHelper.CreateUniqueIdAsync() + ".xlsx";
        }
        /// <summary>
        /// The folder DownloadExcelAsync writes its temporary file to and ImportExcelAsync reads from:
        /// LocalApplicationData, else the current folder.
        /// </summary>
        private static string GetDataFolder()
        {
            // LocalApplicationData can come back empty, and then the process working directory is
            // used. GetFullPath yields an absolute, normalized folder for the containment checks
            // in export and import.
            var dataFolder = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            return Path.GetFullPath(string.IsNullOrEmpty(dataFolder) ? Directory.GetCurrentDirectory() : dataFolder);
        }
        private async Task GenerateExcelFileAsync(string filePath, DataTable dataTable, bool isColumnWritten)
        {
            // Always writes a single sheet named Sheet1, with the header row controlled by
            // isColumnWritten.
            await XmlExcelHelper.Instance.DataTableToExcelAsync(filePath, dataTable, "Sheet1", isColumnWritten);
        }
        private async Task<byte[]> ReadFileContentsAsync(string filePath)
        {
            // Turns a missing or empty output file into user-facing errors, which
            // DownloadExcelAsync then rewraps.
            if (!File.Exists(filePath))
            {
                throw new UserFriendlyException("Excel 文件未生成");
            }

            var fileBytes = await File.ReadAllBytesAsync(filePath);
            if (fileBytes == null || fileBytes.Length == 0)
            {
                throw new UserFriendlyException("文件内容为空");
            }

            return fileBytes;
        }
        private void DeleteFileIfExists(string filePath)
        {
            // Called from finally, so the temporary workbook is removed whether the export
            // succeeded or failed.
            if (File.Exists(filePath))
            {
                File.Delete(filePath);
            }
        }

        /// <summary>
        /// 下载Excel
        /// </summary>
        /// <param name="input">查询参数数据</param>
        /// <param name="fileName">保存到本地磁盘</param>
        /// <param name="isColumnWritten">是否写入列名</param>
        /// <returns></returns>
        [RemoteService(isEnabled: false)]
        public virtual async Task<IActionResult> DownloadExcel2022Async(TGetListInput input, string fileName, bool isColumnWritten = true)
        {
            // The name is settled here, before the export, so the FileDownloadName sent to the
            // client matches the temporary file name instead of a second generated one.
            if (string.IsNullOrWhiteSpace(fileName))
            {
                fileName = await CreateExportFileNameAsync();
            }

            // Wraps the bytes in a FileContentResult with an Excel content type; errors from
            // DownloadExcelAsync propagate unchanged.
            return new FileContentResult(await DownloadExcelAsync(input, fileName, isColumnWritten), "application/ms-excel")
            {
                FileDownloadName = fileName
            };
        }

        /// <summary>
        /// 从Excel导入数据
        /// </summary>
        /// <param name="filePath">A file inside the data folder that DownloadExcelAsync writes to, absolute or relative to it</param>
        [RemoteService(isEnabled: true)]
        public async virtual Task<bool> ImportExcelAsync(string filePath)
        {
            // Create permission is required up front and is checked again inside
            // CreateManyDataAsync.
            await CheckCreatePolicyAsync();
            if (string.IsNullOrWhiteSpace(filePath))
            {
                throw new UserFriendlyException("文件路径不能为空");
            }

            var baseFolder = GetDataFolder();
            // Path.Combine returns its second argument when it is rooted, so an absolute path is
            // accepted only if it already lies inside the data folder. The ordinal, case-sensitive
            // prefix test with a trailing separator rejects the folder itself, siblings such as
            // "<folder>2/a.xlsx", and "../a.xlsx".
            filePath = Path.GetFullPath(Path.Combine(baseFolder, filePath));
            if (!filePath.StartsWith(Path.TrimEndingDirectorySeparator(baseFolder) + Path.DirectorySeparatorChar, StringComparison.Ordinal))
            {
                throw new UserFriendlyException("文件路径无效");
            }

            // Rows go from Excel to a DataTable, gain TenantId and UniqueId columns, are converted
            // to output DTOs and are inserted in one batch. The source file is left in place.
            try
            {
                //数据转化到DataTable
                DataTable dataTable = await XmlExcelHelper.Instance.ExcelToDataTableAsync(filePath);

                //动态的增加相关数据
                AddTenantIdToDataTable(dataTable);

                // Runs after the tenant column is added, so both extra columns exist before the
                // DataTable is converted to DTOs.
                await AddAdditionalFieldsToDataTable(dataTable);

                List<TGetOutputDto> dtos = XmlExcelHelper.Instance.ConvertDataTableToDtoList<TGetOutputDto>(dataTable);

                await CreateManyDataAsync(dtos);

                return true;
            }
            catch (Exception ex)
            {
                // Wraps the failure with a prefixed message and keeps the original as
                // innerException.
                throw new UserFriendlyException($"导入 Excel 数据失败: {ex.Message}", innerException: ex);
            }
        }

        /// <summary>
        /// 将特定租户的信息写到excel中进行添加。
        /// </summary>
        /// <param name="dataTable"></param>
        private void AddTenantIdToDataTable(DataTable dataTable)
        {
            // Only when a tenant is active; every row's TenantId is then overwritten with the
            // current tenant, so whatever the sheet held is replaced.
            if (CurrentTenant?.Id != null)
            {
                if (dataTable.Columns.Contains("TenantId") == false)
                {
                    // Columns.Add with only a name creates a string column, so the tenant Guid is
                    // stored in its text form.
                    dataTable.Columns.Add("TenantId");
                }
                foreach (DataRow dataRow in dataTable.Rows)
                {
                    dataRow["TenantId"] = CurrentTenant.Id;
                }
                // AcceptChanges commits the edits, leaving every row in the Unchanged state before
                // conversion.
                dataTable.AcceptChanges();
            }
        }

        /// <summary>
        /// 设置唯一ID
        /// </summary>
        /// <param name="dataTable"></param>
        /// <returns></returns>
        private async Task AddAdditionalFieldsToDataTable(DataTable dataTable)
        {
            if (dataTable.Columns.Contains("UniqueId") == false)
            {
                dataTable.Columns.Add("UniqueId");
            }
            foreach (DataRow dataRow in dataTable.Rows)
            {
                // A newly added column holds DBNull, whose ToString is empty, so every row gets a
                // fresh UniqueId. Rows whose sheet already had a non-blank UniqueId keep it.
                if (dataRow["UniqueId"] == null || string.IsNullOrWhiteSpace(dataRow["UniqueId"].ToString()))
                {
                    // Ids are generated one await per row, in row order.
                    dataRow["UniqueId"] = await this.AppHelper.CreateUniqueIdAsync();
                }
            }
            dataTable.AcceptChanges();
        }


        #endregion


        #region 内置方法

        /// <summary>
        /// TryTransactionAsync事务控制
        /// </summary>
        /// <param name="action"></param>
        /// <param name="isTransactional">开启事务（此处设置操作保持原子性）</param>
        /// <param name="isolationLevel">隔离级别</param>
        /// <param name="timeout"></param>
        /// <exception cref="UserFriendlyException"></exception>
        protected async Task TryTransactionAsync(Func<Task> action
            , bool isTransactional = true
            , IsolationLevel? isolationLevel = IsolationLevel.RepeatableRead
            , int? timeout = null)
        {
            // By default this gives a transactional unit at RepeatableRead with no explicit
            // timeout; callers can change the isolation level or turn the transaction off.
            var uowOptions = new AbpUnitOfWorkOptions
            {
                IsTransactional = isTransactional,
                IsolationLevel = isolationLevel,
                Timeout = timeout
            };

            // The second argument, requiresNew, starts a fresh unit of work even inside an
            // existing one, so action commits or rolls back independently of the caller's unit.
            // The using declaration disposes it on every path.
            using var uow = UnitOfWorkManager.Begin(uowOptions, true);

            try
            {
                await action();
                // Completing after action saves pending changes, including updates queued with
                // autoSave: false by the bulk update methods.
                await uow.CompleteAsync();
            }
            catch (Exception ex)
            {
                // On any failure the unit is rolled back and the error is rethrown as a
                // UserFriendlyException carrying the original message and a fixed error code.
                await uow.RollbackAsync();
                throw new UserFriendlyException($"事务执行异常:{ex.Message}", "50520008");
            }
        }

        #endregion
    }
}
