<%@ WebHandler Language="C#" Class="WebApplication.GenerateImage" %>
