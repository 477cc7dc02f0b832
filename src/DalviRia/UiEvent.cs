// The project's own event-name sets UiEvent and EventKeyword: both are EventCenterCode, which holds every name.
global using UiEvent = DalviRia.EventCenterCode;
global using EventKeyword = DalviRia.EventCenterCode;
