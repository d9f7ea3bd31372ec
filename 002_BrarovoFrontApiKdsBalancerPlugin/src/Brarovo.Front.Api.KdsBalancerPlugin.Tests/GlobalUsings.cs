global using AutoFixture;
global using FluentAssertions;
global using Moq;
global using Xunit;
