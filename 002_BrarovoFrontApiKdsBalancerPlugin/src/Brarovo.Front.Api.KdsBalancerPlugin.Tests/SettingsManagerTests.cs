using System;
using System.Collections.Specialized;
using System.Linq;
using System.Reflection;
using AutoFixture;
using FluentAssertions;
using Moq;
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Enums;
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Settings;
using Brarovo.Front.Api.KdsBalancerPlugin.Properties;
using Brarovo.Front.Api.KdsBalancerPlugin.Services;
using Brarovo.Front.Api.KdsBalancerPlugin.Services.Contracts;
using Xunit;

namespace Brarovo.Front.Api.KdsBalancerPlugin.Tests;

/// <summary>
/// Unit-тесты для класса <see cref="SettingsManager"/>.
/// </summary>
public sealed class SettingsManagerTests
{
    // Вспомогательный класс для записи «живых» значений в настройки
    private static class SettingsHelper
    {
        // Универсальный метод: ищем property по имени, затем – setter 
        // (пробует сразу setter, затем индексатор, а если не найдены, пробуем backing-field <PropertyName>k__BackingField)
        public static void SetSetting<T>(string propertyName, T value)
        {
            // @formatter:off
            var settings     = Settings.Default;
            // Settings.Default is process-wide, so values written here stay visible to every later
            // reader in the same test run.
            var type         = settings.GetType();

            // 1) PropertyInfo.Set
            var propInfo     = type.GetProperty(propertyName, 
                                   BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic); 
            if (propInfo != null)
            {
                // nonPublic: true also accepts private or internal setters. A property without any
                // setter falls through to the indexer.
                var setMethod = propInfo.GetSetMethod(nonPublic: true);
                if (setMethod != null)
                {
                    // Вызываем property.Set(T value)
                    setMethod.Invoke(settings, [ value ]);
                    // The first route that applies wins, and later routes are not tried.
                    return;
                }
            }

            // 2) Попытка вызвать default-индексатор settings[propertyName] = value
            var indexerProp  = type.GetProperty("Item", 
                                   BindingFlags.Instance | BindingFlags.Public, 
                                   null, 
                                   returnType: typeof(object),
                                   types: [ typeof(string) ],
                                   null);
            // Only a public indexer with the exact shape object this[string] is accepted.
            if (indexerProp != null)
            {
                // The value is stored under propertyName as the key, so the name must match the
                // setting name exactly.
                indexerProp.SetValue(settings, value, [ propertyName ]);
                return;
            }

            // 3) Попытка через backing-field "<PropertyName>k__BackingField"
            var backingField = type.GetField($"<{propertyName}>k__BackingField",
                                   BindingFlags.Instance | BindingFlags.NonPublic);
            if (backingField != null)
            {
                backingField.SetValue(settings, value);
                return;
            }


            // Reached only when the type has no setter for the property, no matching indexer and
            // no auto-property backing field.
            throw new InvalidOperationException(
                $"Не удалось найти setter или backing-field для свойства '{propertyName}' в Settings.");
        }

        // Вспомогательный метод для StringCollection
        public static void SetStringCollection(string propertyName, StringCollection items)
        {
            // T is inferred as StringCollection, so this just forwards to SetSetting.
            SetSetting(propertyName, items);
        }
    }
    
    #region Fields
    
    /// <summary>
    /// Fixture для формирования фиктивных (automock) значений различных типов.
    /// </summary>
    private readonly Fixture _fixture;

    /// <summary>
    /// Мок для логгера (ILog).
    /// </summary>
    private readonly Mock<ILog> _logMock;

    /// <summary>
    /// <see cref="ISettingsManager"/>.
    /// </summary>
    private readonly SettingsManager _sut;

    #endregion

    #region Public section

    public SettingsManagerTests()
    {
        _fixture = new Fixture();
        _logMock = new Mock<ILog>();
        // A new SettingsManager is built per test, but the settings it reads come from the shared
        // Settings.Default.
        _sut = new SettingsManager(_logMock.Object);
    }

    // ------------------------------------------------------------
    // Тест на GetSettings: проверяем, что GetSettings возвращает
    // BalanceMode и шаблоны путей из текущих Settings.Default.
    // ------------------------------------------------------------
    [Fact]
    public void GetSettings_ShouldReturnValidSettings()
    {
        // ------ arrange -------
        // Сформируем "свои" значения, которые хотим проверить:

        // 1) BalanceMode (строковое значение)
        var correctBalanceModeValue = "BY_TERMINAL";
            
        // 2) Временные файловые пути
        var correctSpecialGrillTemplateValue = _fixture.Create<string>();
        var correctPickListTemplatePathValue  = _fixture.Create<string>();

        // 3) Числовой таймаут (int)
        var correctClearTimeoutSeconds        = _fixture.Create<int>();
        
        var correctIsUseReceiptFormatValue = _fixture.Create<bool>();

        var correctIsEnabledValue = _fixture.Create<bool>();

        // Затем параметры точек очередей BalancingParameters
        // «4-й параметр» для StringCollection:
        var queue1Value = _fixture.Create<int>();
        // The four entries carry one to four terminal codes each, so every entry differs in code
        // count.
        var terminal1Value = new [] { "KVS01" };

        // «5-й параметр» для второй очереди:
        var queue2Value          = _fixture.Create<int>();
        var terminal2Value = new [] { "KVS02", "KVS22" };
        
        // «6-й параметр» для третьей очереди:
        var queue3Value          = _fixture.Create<int>();
        var terminal3Value = new [] { "KVS03", "KVS13", "KVS23" };

        // «7-й параметр» для четвёртой очереди:
        var queue4Value          = _fixture.Create<int>();
        var terminal4Value = new [] { "KVS24", "KVS34", "KVS44", "KVS54" };

        // Сформируем StringCollection из этих синтетических строк:
        var coll = new StringCollection
        {
            $"{queue1Value}|{string.Join(",", terminal1Value)}",
            $"{queue2Value}|{string.Join(",", terminal2Value)}",
            $"{queue3Value}|{string.Join(",", terminal3Value)}",
            $"{queue4Value}|{string.Join(",", terminal4Value)}"
        };

        // ------ act ------
        // Записываем «живые» значения в Settings.Default:
        SettingsHelper.SetSetting("BalancingMode",         correctBalanceModeValue);
        SettingsHelper.SetSetting("SpecialGrillTemplate",   correctSpecialGrillTemplateValue);
        SettingsHelper.SetSetting("PickListTemplate",correctPickListTemplatePathValue);
        SettingsHelper.SetSetting("ClearTimeoutSec",       correctClearTimeoutSeconds);
        SettingsHelper.SetSetting("UseReceiptTemplate", correctIsUseReceiptFormatValue);
        SettingsHelper.SetSetting("IsEnabled", correctIsEnabledValue);
        // Each line has the form "queue|code,code". For example, queue 7 with KVS02 and KVS22
        // gives "7|KVS02,KVS22".
        SettingsHelper.SetStringCollection("BalancingParameters", coll);

        // GetSettings reads the current Settings.Default, so every write must happen before this
        // call. BalancingMode is written as the text "BY_TERMINAL" and expected back as
        // BalancingMode.BY_TERMINAL.
        var actual = _sut.GetSettings();

        // ------ assert / проверки ------

        // Пути/шаблоны
        actual.SpecialGrillTemplatePath.Should().Be(correctSpecialGrillTemplateValue);

        actual.PickListTemplatePath.Should().Be(correctPickListTemplatePathValue);

        // Таймауты
        actual.ClearTimeoutSec.Should().Be(correctClearTimeoutSeconds);

        actual.IsEnabled.Should().Be(correctIsEnabledValue);
        
        actual.UseReceiptTemplate.Should().Be(correctIsUseReceiptFormatValue);
        
        // Режим балансировки
        actual.BalancingMode.Should().Be(BalancingMode.BY_TERMINAL);

        // Теперь проверяем BalancingParameters
        actual.BalancingParameters.Should().HaveCount(coll.Count);

        // Элементы должны совпадать по Queue и TerminalCode:
        actual.BalancingParameters.Should().SatisfyRespectively(
            first =>
            {
                // SatisfyRespectively checks position, so parsed parameters must keep the order of
                // the lines in the collection.
                first.Queue.Should().Be(queue1Value);
                // BeEquivalentTo ignores the order of codes within one entry. Only the order of
                // the entries themselves is strict.
                first.TerminalCodes.Should().BeEquivalentTo(terminal1Value);
            },
            second =>
            {
                second.Queue.Should().Be(queue2Value);
                second.TerminalCodes.Should().BeEquivalentTo(terminal2Value);
            },
            third =>
            {
                third.Queue.Should().Be(queue3Value);
                third.TerminalCodes.Should().BeEquivalentTo(terminal3Value);
            },
            fourth =>
            {
                fourth.Queue.Should().Be(queue4Value);
                fourth.TerminalCodes.Should().BeEquivalentTo(terminal4Value);
            }
        );
    }
    #endregion Public section
}
