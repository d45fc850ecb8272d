<%@ WebService Class="LorviTec.Schedules" %>
