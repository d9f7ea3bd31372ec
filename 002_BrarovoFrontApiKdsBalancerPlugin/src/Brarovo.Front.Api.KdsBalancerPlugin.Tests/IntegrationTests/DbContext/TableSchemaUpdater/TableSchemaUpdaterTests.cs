namespace Brarovo.Front.Api.KdsBalancerPlugin.Tests.IntegrationTests.DbContext.TableSchemaUpdater;

using FluentAssertions;
using Dapper;
using Database.Helpers;
using Database.Models;

public sealed class TableSchemaUpdaterTests
{
    /// <summary>
    /// Every table starts with this Id column, so the CREATE TABLE statement always has a column
    /// even when a test adds nothing else.
    /// </summary>
    private const string MainColumnDefinition = "Id TEXT PRIMARY KEY";
    
    [Fact]
    public async Task AddColumn_ColumnNotExists_AddColumnSuccessfully()
    {
        using var scope = new TestTableScope(MainColumnDefinition);
        var sut = new Database.Helpers.TableSchemaUpdater(scope.Connection, scope.Transaction);

        await sut.AddColumnAsync(scope.TableName, "AddTestColumn", "TEXT");
        await sut.ApplyAsync();

        var columns = await scope.Connection.QueryAsync<TableColumnInfo>(
            $"PRAGMA table_info({scope.TableName});");
        
        columns.Should().ContainSingle(c => c.Name == "AddTestColumn");
    }
    
    [Fact]
    public async Task AddColumn_ColumnWithSameNameExists_TableWithoutDuplicateColumns()
    {
        // The table already has AddTestColumn, so the add has to end with one column of that name,
        // not two and not an error.
        const string columns = $"{MainColumnDefinition}, AddTestColumn TEXT";
        using var scope = new TestTableScope(columns);
        var sut = new Database.Helpers.TableSchemaUpdater(scope.Connection, scope.Transaction);

        await sut.AddColumnAsync(scope.TableName, "AddTestColumn", "TEXT");
        await sut.ApplyAsync();

        var tableColumns = await scope.Connection.QueryAsync<TableColumnInfo>(
            $"PRAGMA table_info({scope.TableName});");
        
        tableColumns.Should().ContainSingle(c => c.Name == "AddTestColumn");
    }

    [Fact]
    public async Task RenameColumn_ColumnToRenameExists_SuccessfullyRename()
    {
        const string columns = $"{MainColumnDefinition}, OldNameTestColumn TEXT";
        using var scope = new TestTableScope(columns);
        var sut = new Database.Helpers.TableSchemaUpdater(scope.Connection, scope.Transaction);

        await sut.RenameColumnAsync(scope.TableName, "OldNameTestColumn", "NewNameTestColumn");
        await sut.ApplyAsync();
        
        var tableColumns = await scope.Connection.QueryAsync<TableColumnInfo>(
            $"PRAGMA table_info({scope.TableName});");
        
        // The rename must replace the old name, not copy the column.
        tableColumns.Should()
            .ContainSingle(c => c.Name == "NewNameTestColumn")
            .And.NotContain(c => c.Name == "OldNameTestColumn");
    }
    
    [Fact]
    public async Task RenameColumn_ColumnToRenameNotExists_SkipRenameWithoutException()
    {
        const string columns = $"{MainColumnDefinition}, TestColumn TEXT";
        using var scope = new TestTableScope(columns);
        var sut = new Database.Helpers.TableSchemaUpdater(scope.Connection, scope.Transaction);

        // The source column is absent, so the test passes only if the calls do not throw and
        // TestColumn stays unchanged.
        await sut.RenameColumnAsync(scope.TableName, "AnotherNameTestColumn", "NewNameTestColumn");
        await sut.ApplyAsync();

        var tableColumns = await scope.Connection.QueryAsync<TableColumnInfo>(
            $"PRAGMA table_info({scope.TableName});");
        
        tableColumns.Should()
            .ContainSingle(c => c.Name == "TestColumn")
            .And.NotContain(c => c.Name == "NewNameTestColumn");
    }

    [Fact]
    public async Task DropColumn_ColumnToDropExists_SuccessfullyDrop()
    {
        const string columns = $"{MainColumnDefinition}, TestColumn TEXT";
        using var scope = new TestTableScope(columns);
        var sut = new Database.Helpers.TableSchemaUpdater(scope.Connection, scope.Transaction);

        await sut.DropColumnAsync(scope.TableName, "TestColumn");
        await sut.ApplyAsync();

        var tableColumns = await scope.Connection.QueryAsync<TableColumnInfo>(
            $"PRAGMA table_info({scope.TableName});");

        tableColumns.Should().NotContain(c => c.Name == "TestColumn");
    }
    
    [Fact]
    public async Task DropColumn_ColumnToDropNotExists_SkipDropWithoutException()
    {
        using var scope = new TestTableScope(MainColumnDefinition);
        var sut = new Database.Helpers.TableSchemaUpdater(scope.Connection, scope.Transaction);

        // The column never existed, so this checks that the drop and apply complete without an
        // exception.
        await sut.DropColumnAsync(scope.TableName, "TestColumn");
        await sut.ApplyAsync();

        var tableColumns = await scope.Connection.QueryAsync<TableColumnInfo>(
            $"PRAGMA table_info({scope.TableName});");

        tableColumns.Should().NotContain(c => c.Name == "TestColumn");
    }
    
    [Fact]
    public async Task AddRenameColumn_AddRenameAddWithSameName_ExecuteSuccessfully()
    {
        using var scope = new TestTableScope(MainColumnDefinition);
        var sut = new Database.Helpers.TableSchemaUpdater(scope.Connection, scope.Transaction);

        // The rename frees the name AddTestColumn, so the second add must create a new column. The
        // table should end with both AddTestColumn and NewNameTestColumn.
        await sut.AddColumnAsync(scope.TableName, "AddTestColumn", "TEXT");
        await sut.RenameColumnAsync(scope.TableName, "AddTestColumn", "NewNameTestColumn");
        await sut.AddColumnAsync(scope.TableName, "AddTestColumn", "TEXT");
        await sut.ApplyAsync();

        var tableColumns = await scope.Connection.QueryAsync<TableColumnInfo>(
            $"PRAGMA table_info({scope.TableName});");
        
        tableColumns.Should()
            .ContainSingle(c => c.Name == "AddTestColumn")
            .And.ContainSingle(c => c.Name == "NewNameTestColumn");
    }
    
    [Fact]
    public async Task AddDropColumn_AddDropAddWithSameName_ExecuteSuccessfully()
    {
        using var scope = new TestTableScope(MainColumnDefinition);
        var sut = new Database.Helpers.TableSchemaUpdater(scope.Connection, scope.Transaction);

        // Add, drop, add on one name must leave exactly one AddTestColumn, so the steps have to
        // run in call order.
        await sut.AddColumnAsync(scope.TableName, "AddTestColumn", "TEXT");
        await sut.DropColumnAsync(scope.TableName, "AddTestColumn");
        await sut.AddColumnAsync(scope.TableName, "AddTestColumn", "TEXT");
        await sut.ApplyAsync();

        var tableColumns = await scope.Connection.QueryAsync<TableColumnInfo>(
            $"PRAGMA table_info({scope.TableName});");
        
        tableColumns.Should()
            .ContainSingle(c => c.Name == "AddTestColumn");
    }
}
